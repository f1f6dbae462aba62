// Stand-in for the charts of DevExpress.Blazor, which the package registry does not serve. A chart
// library is a renderer, so this one only groups and summarizes the data as the page asks and
// draws each series as a small SVG whose points carry their argument and value in a title.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;

namespace Microsoft.Extensions.DependencyInjection
{
    public static class DevExpressBlazorServiceCollectionExtensions
    {
        /// <summary>
        /// The charts need no services; this keeps the app's start-up call.
        /// </summary>
        public static IServiceCollection AddDevExpressBlazor(this IServiceCollection services)
        {
            return services;
        }
    }
}

namespace DevExpress.Blazor
{
    public enum ChartPointSymbol
    {
        TriangleUp
    }

    /// <summary>
    /// Hands its Data to the series in its ChildContent.
    /// </summary>
    public class DxChart<T> : ComponentBase
    {
        [Parameter]
        public IEnumerable<T> Data { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dx-chart");
            builder.OpenComponent<CascadingValue<IEnumerable<T>>>(2);
            builder.AddAttribute(3, "Value", Data);
            builder.AddAttribute(4, "ChildContent", ChildContent);
            builder.CloseComponent();
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Makes one series per NameField value. In each, every ArgumentField value, in the order first
    /// met, gets the SummaryMethod of the ValueField values that share it.
    /// </summary>
    public class DxChartCommonSeries<T, TArgument, TValue, TName> : ComponentBase
    {
        [CascadingParameter]
        public IEnumerable<T> Data { get; set; }

        [Parameter]
        public Func<IEnumerable<TValue>, TValue> SummaryMethod { get; set; }

        [Parameter]
        public Expression<Func<T, TName>> NameField { get; set; }

        [Parameter]
        public Expression<Func<T, TArgument>> ArgumentField { get; set; }

        [Parameter]
        public Expression<Func<T, TValue>> ValueField { get; set; }

        [Parameter]
        public RenderFragment<ChartSeriesSettings<T, TArgument, TValue, TName>> SeriesTemplate { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var argument = ArgumentField.Compile();
            var value = ValueField.Compile();
            foreach (var series in Data.GroupBy(NameField.Compile()))
            {
                var settings = new ChartSeriesSettings<T, TArgument, TValue, TName>
                {
                    Name = series.Key,
                    Points = series.GroupBy(argument)
                        .Select(point => new KeyValuePair<TArgument, TValue>(point.Key, SummaryMethod(point.Select(value))))
                        .ToList()
                };
                builder.AddContent(0, SeriesTemplate(settings));
            }
        }
    }

    /// <summary>
    /// The summarized points of one series.
    /// </summary>
    public class ChartSeriesSettings<T, TArgument, TValue>
    {
        public List<KeyValuePair<TArgument, TValue>> Points { get; set; }
    }

    public class ChartSeriesSettings<T, TArgument, TValue, TName> : ChartSeriesSettings<T, TArgument, TValue>
    {
        public TName Name { get; set; }
    }

    /// <summary>
    /// Draws the points of its Settings in its Color, scaled to the largest value, each with an
    /// "argument: value" title.
    /// </summary>
    public abstract class DxChartSeries<T, TArgument, TValue> : ComponentBase
    {
        protected const double ChartWidth = 300;
        protected const double ChartHeight = 100;

        [Parameter]
        public ChartSeriesSettings<T, TArgument, TValue> Settings { get; set; }

        [Parameter]
        public Color Color { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Draws the series' line, bars or area through the points, whose x positions are step
        /// apart.
        /// </summary>
        protected abstract void DrawSeries(RenderTreeBuilder builder, List<PointF> points, double step);

        protected static string Format(double number)
        {
            return number.ToString("0.##", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The points as an SVG points list, such as "75,0 225,28".
        /// </summary>
        protected static string FormatPoints(IEnumerable<PointF> points)
        {
            return string.Join(" ", points.Select(p => Format(p.X) + "," + Format(p.Y)));
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var values = Settings.Points.Select(p => Convert.ToDouble(p.Value)).ToList();
            var max = Math.Max(1, values.DefaultIfEmpty().Max());
            var step = ChartWidth / Math.Max(1, values.Count);
            var points = values.Select((v, i) => new PointF((float)(step * (i + 0.5)), (float)(ChartHeight - v / max * ChartHeight))).ToList();
            builder.OpenElement(0, "svg");
            builder.AddAttribute(1, "viewBox", "0 0 " + Format(ChartWidth) + " " + Format(ChartHeight));
            builder.AddAttribute(2, "width", Format(ChartWidth));
            builder.AddAttribute(3, "style", "overflow: visible; color: " + ColorTranslator.ToHtml(Color));
            DrawSeries(builder, points, step);
            for (var i = 0; i < points.Count; i++)
            {
                builder.OpenElement(10, "circle");
                builder.AddAttribute(11, "cx", Format(points[i].X));
                builder.AddAttribute(12, "cy", Format(points[i].Y));
                builder.AddAttribute(13, "r", "2");
                builder.AddAttribute(14, "fill", "currentColor");
                builder.OpenElement(15, "title");
                builder.AddContent(16, Settings.Points[i].Key + ": " + Settings.Points[i].Value);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddContent(17, ChildContent);
        }
    }

    public class DxChartLineSeries<T, TArgument, TValue> : DxChartSeries<T, TArgument, TValue>
    {
        protected override void DrawSeries(RenderTreeBuilder builder, List<PointF> points, double step)
        {
            builder.OpenElement(4, "polyline");
            builder.AddAttribute(5, "points", FormatPoints(points));
            builder.AddAttribute(6, "fill", "none");
            builder.AddAttribute(7, "stroke", "currentColor");
            builder.CloseElement();
        }
    }

    public class DxChartBarSeries<T, TArgument, TValue> : DxChartSeries<T, TArgument, TValue>
    {
        protected override void DrawSeries(RenderTreeBuilder builder, List<PointF> points, double step)
        {
            foreach (var point in points)
            {
                builder.OpenElement(4, "rect");
                builder.AddAttribute(5, "x", Format(point.X - step / 4));
                builder.AddAttribute(6, "y", Format(point.Y));
                builder.AddAttribute(7, "width", Format(step / 2));
                builder.AddAttribute(8, "height", Format(ChartHeight - point.Y));
                builder.AddAttribute(9, "fill", "currentColor");
                builder.CloseElement();
            }
        }
    }

    public class DxChartAreaSeries<T, TArgument, TValue> : DxChartSeries<T, TArgument, TValue>
    {
        protected override void DrawSeries(RenderTreeBuilder builder, List<PointF> points, double step)
        {
            if (points.Count == 0)
            {
                return;
            }
            builder.OpenElement(4, "polygon");
            builder.AddAttribute(5, "points", Format(points[0].X) + "," + Format(ChartHeight) + " "
                + FormatPoints(points) + " "
                + Format(points[^1].X) + "," + Format(ChartHeight));
            builder.AddAttribute(6, "fill", "currentColor");
            builder.AddAttribute(7, "fill-opacity", "0.4");
            builder.CloseElement();
        }
    }

    /// <summary>
    /// The look of a series' points. The stand-in draws every point as a small dot.
    /// </summary>
    public class DxChartSeriesPoint : ComponentBase
    {
        [Parameter]
        public ChartPointSymbol Symbol { get; set; }

        [Parameter]
        public Color Color { get; set; }

        [Parameter]
        public int Size { get; set; }
    }
}
