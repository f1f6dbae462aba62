// Stand-in for the annotation data of Syncfusion.Blazor.SfPdfViewer, which the package registry
// does not serve: the members that the app sets and reads, as plain values.
using System.Collections.Generic;

namespace Syncfusion.Blazor.SfPdfViewer
{
    public enum AnnotationType
    {
        Highlight,
        Underline,
        Strikethrough,
        Line,
        Arrow,
        Rectangle,
        Circle,
        Polygon
    }

    public enum AllowedInteraction
    {
        Select,
        Delete
    }

    public enum LineHeadStyle
    {
        None,
        Closed,
        Butt,
        OpenArrow,
        ClosedArrow,
        Square,
        Diamond,
        Round
    }

    public class PdfAnnotation
    {
        public string Id { get; set; }
        public AnnotationType? Type { get; set; }
        public string Author { get; set; }
        public string Note { get; set; }
        public string Color { get; set; }
        public string FillColor { get; set; }
        public string StrokeColor { get; set; }
        public double Opacity { get; set; }
        public int Thickness { get; set; }
        public int PageNumber { get; set; }
        public bool IsPrint { get; set; }
        public bool IsLock { get; set; }
        public string TextMarkupContent { get; set; }
        public string UniqueKey { get; set; }
        public string ModifiedDate { get; set; }
        public Bound Bound { get; set; }
        public List<Bound> Bounds { get; set; }
        public List<VertexPoint> VertexPoints { get; set; }
        public List<AllowedInteraction> AllowedInteractions { get; set; }
        public LineHeadStyle? LineHeadStart { get; set; }
        public LineHeadStyle? LineHeadEnd { get; set; }
        public Review Review { get; set; }
        public List<Comment> Comments { get; set; }
    }

    /// <summary>
    /// A comment or reply on an annotation.
    /// </summary>
    public class Comment
    {
        public string Author { get; set; }
        public string State { get; set; }
        public string Note { get; set; }
        public string ModifiedDate { get; set; }
        public Review Review { get; set; }
    }

    public class Review
    {
        public string State { get; set; }
        public string StateModel { get; set; }
    }

    public class Bound
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public class VertexPoint
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class AnnotationSelectEventArgs
    {
        public string AnnotationId { get; set; }
    }

    /// <summary>
    /// Empty in this stub, unlike Syncfusion, whose annotation event arguments describe the
    /// annotation concerned, such as its Id and page number; the same holds for the
    /// properties-change arguments below.
    /// </summary>
    public class AnnotationAddEventArgs
    {
    }

    public class AnnotationPropertiesChangeEventArgs
    {
    }
}
