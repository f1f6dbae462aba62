// Stand-in for the SfPdfViewer2 component of Syncfusion.Blazor.SfPdfViewer, which the package
// registry does not serve. A PDF viewer is a renderer: this one lets the browser show the document
// and keeps the document's annotations as a list that can be added to, read, edited and selected.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace Syncfusion.Blazor.SfPdfViewer
{
    public class SfPdfViewer2 : ComponentBase
    {
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            Converters = { new JsonStringEnumConverter() }
        };

        private readonly List<PdfAnnotation> _annotations = new List<PdfAnnotation>();
        private string _selectedAnnotationId;

        [Parameter]
        public string Height { get; set; }

        [Parameter]
        public string Width { get; set; }

        [Parameter]
        public string DocumentPath { get; set; }

        [Parameter]
        public bool CommentPanelVisible { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// The callbacks of the PdfViewerEvents inside the viewer; with none, nothing is raised.
        /// </summary>
        internal PdfViewerEvents Events { get; set; } = new PdfViewerEvents();

        /// <summary>
        /// Stores a copy of the annotation as it is now, under a new Id.
        /// </summary>
        public async Task AddAnnotationAsync(PdfAnnotation annotation)
        {
            var stored = Copy(annotation);
            stored.Id = Guid.NewGuid().ToString();
            _annotations.Add(stored);
            StateHasChanged();
            await Events.AnnotationAdded.InvokeAsync(new AnnotationAddEventArgs());
        }

        /// <summary>
        /// Returns copies of the stored annotations, in the order they were added.
        /// </summary>
        public Task<List<PdfAnnotation>> GetAnnotationsAsync()
        {
            return Task.FromResult(_annotations.Select(Copy).ToList());
        }

        /// <summary>
        /// Replaces the stored annotation that has the same Id with a copy of this one.
        /// </summary>
        public async Task EditAnnotationAsync(PdfAnnotation annotation)
        {
            var index = _annotations.FindIndex(a => a.Id == annotation.Id);
            if (index != -1)
            {
                _annotations[index] = Copy(annotation);
                StateHasChanged();
                await Events.AnnotationPropertiesChanged.InvokeAsync(new AnnotationPropertiesChangeEventArgs());
            }
        }

        private static PdfAnnotation Copy(PdfAnnotation annotation)
        {
            return JsonSerializer.Deserialize<PdfAnnotation>(JsonSerializer.Serialize(annotation, JsonOptions), JsonOptions);
        }

        private async Task SelectAnnotation(string annotationId)
        {
            _selectedAnnotationId = annotationId;
            await Events.AnnotationSelected.InvokeAsync(new AnnotationSelectEventArgs { AnnotationId = annotationId });
        }

        /// <summary>
        /// Unlike Syncfusion's viewer, which draws the pages and annotations itself with its own
        /// toolbar, this stub hands the document to the browser in an iframe. It lists each
        /// annotation as JSON below it, clickable to select.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "overflow: auto; height: " + Height + "; width: " + Width);
            builder.OpenElement(2, "iframe");
            builder.AddAttribute(3, "src", DocumentPath);
            builder.AddAttribute(4, "style", "width: 100%; height: 50%");
            builder.CloseElement();
            builder.OpenElement(5, "ol");
            builder.AddAttribute(6, "class", "pdf-annotations");
            builder.AddAttribute(7, "style", "overflow-wrap: anywhere");
            foreach (var annotation in _annotations)
            {
                var values = JsonSerializer.SerializeToNode(annotation, JsonOptions).AsObject();
                values.Remove(nameof(PdfAnnotation.Comments));
                builder.OpenElement(8, "li");
                builder.AddAttribute(9, "style", annotation.Id == _selectedAnnotationId ? "cursor: pointer; background: #ddf" : "cursor: pointer");
                builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectAnnotation(annotation.Id)));
                builder.AddContent(11, values.ToJsonString());
                if (CommentPanelVisible && annotation.Comments != null)
                {
                    builder.OpenElement(12, "ul");
                    foreach (var comment in annotation.Comments)
                    {
                        builder.OpenElement(13, "li");
                        builder.AddContent(14, JsonSerializer.Serialize(comment, JsonOptions));
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.OpenComponent<CascadingValue<SfPdfViewer2>>(15);
            builder.AddAttribute(16, "Value", this);
            builder.AddAttribute(17, "IsFixed", true);
            builder.AddAttribute(18, "ChildContent", ChildContent);
            builder.CloseComponent();
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Hands its callbacks to the viewer it sits in.
    /// </summary>
    public class PdfViewerEvents : ComponentBase
    {
        [CascadingParameter]
        public SfPdfViewer2 Viewer { get; set; }

        [Parameter]
        public EventCallback<AnnotationAddEventArgs> AnnotationAdded { get; set; }

        [Parameter]
        public EventCallback<AnnotationSelectEventArgs> AnnotationSelected { get; set; }

        [Parameter]
        public EventCallback<AnnotationPropertiesChangeEventArgs> AnnotationPropertiesChanged { get; set; }

        protected override void OnParametersSet()
        {
            Viewer.Events = this;
        }
    }

    /// <summary>
    /// Takes no parameters and applies nothing; in Syncfusion the settings components set defaults,
    /// such as color, opacity and author, for new annotations of their kind.
    /// </summary>
    public class PdfViewerUnderlineSettings : ComponentBase
    {
    }

    /// <summary>
    /// This and the other settings parameters below are accepted but never read by the viewer here,
    /// so they change no annotation.
    /// </summary>
    public class PdfViewerHighlightSettings : ComponentBase
    {
        [Parameter]
        public string Color { get; set; }
    }

    public class PdfViewerAnnotationSettings : ComponentBase
    {
        [Parameter]
        public string Author { get; set; }
    }

    public class PdfViewerLineSettings : ComponentBase
    {
        [Parameter]
        public string Author { get; set; }

        [Parameter]
        public LineHeadStyle LineHeadStartStyle { get; set; }

        [Parameter]
        public LineHeadStyle LineHeadEndStyle { get; set; }
    }
}
