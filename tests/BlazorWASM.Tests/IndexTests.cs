using BlazorWASM.Pages;
using Bunit;
using Syncfusion.Blazor.SfPdfViewer;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace BlazorWASM.Tests
{
    /// <summary>
    /// The PDF page's buttons and inputs, checked by the annotations that its viewer then holds.
    /// </summary>
    public class IndexTests : BunitContext
    {
        private readonly IRenderedComponent<Index> cut;

        public IndexTests()
        {
            cut = Render<Index>();
        }

        private void Click(string text)
        {
            cut.FindAll("button").Single(b => b.TextContent == text).Click();
        }

        private void Change(string selector, object value, int index = 0)
        {
            cut.FindAll(selector)[index].Change(value);
        }

        private List<PdfAnnotation> Annotations()
        {
            return cut.FindComponent<SfPdfViewer2>().Instance.GetAnnotationsAsync().Result;
        }

        [Fact]
        public void AddTextMarkupAddsAHighlightAnUnderlineAndAStrikethrough()
        {
            Click("AddTextMarkupAnnotation");

            var annotations = Annotations();
            Assert.Equal(new AnnotationType?[] { AnnotationType.Highlight, AnnotationType.Underline, AnnotationType.Strikethrough }, annotations.Select(a => a.Type));
            Assert.Equal(3, annotations.Select(a => a.Id).Distinct().Count());
            Assert.Equal(new string[] { null, "Privevik", "Privevik" }, annotations.Select(a => a.Author));
            Assert.Equal(new[] { "Cancelled", "Completed", "Completed" }, annotations.Select(a => a.Review.State));
            Assert.Equal(new[] { false, true, true }, annotations.Select(a => a.IsPrint));
            Assert.Equal(new[] { false, false, true }, annotations.Select(a => a.IsLock));
            Assert.Equal("Underline text while loading a document in the PDF Viewer.", annotations[1].TextMarkupContent);
            Assert.Equal(new[] { 98.0625, 98.04998779296875, 97.3375244140625 }, annotations.Select(a => a.Bounds.Single().X));
            Assert.Equal("MySelf", annotations[2].Comments[0].Author);
        }

        [Fact]
        public void AddMultiLineTextMarkupAddsAFourLineHighlightAndUnderline()
        {
            Click("AddMultiLineTextMarkup");

            var annotations = Annotations();
            Assert.Equal(new AnnotationType?[] { AnnotationType.Highlight, AnnotationType.Underline }, annotations.Select(a => a.Type));
            Assert.All(annotations, a => Assert.Equal(4, a.Bounds.Count));
            Assert.Equal("#ffff00", annotations[0].Color);
            Assert.True(annotations[1].IsLock);
        }

        [Fact]
        public void AddGetedAnnotationAddsTheFirstAnnotationAgainUnderANewId()
        {
            Click("AddTextMarkupAnnotation");
            Click("GetAnnotation");
            Click("AddGetedAnnotation");

            var annotations = Annotations();
            Assert.Equal(4, annotations.Count);
            Assert.Equal(AnnotationType.Highlight, annotations[3].Type);
            Assert.Equal("Cancelled", annotations[3].Review.State);
            Assert.NotEqual(annotations[0].Id, annotations[3].Id);
        }

        [Fact]
        public void UpdateAnnotationEditsTheFirstAnnotation()
        {
            Click("AddTextMarkupAnnotation");
            Click("UpdateAnnotation");

            var annotations = Annotations();
            Assert.Equal("LanviDex", annotations[0].Author);
            Assert.Equal("#0000FF", annotations[0].Color);
            Assert.Equal(0.2, annotations[0].Opacity);
            Assert.Equal("Check", annotations[0].Note);
            Assert.Equal("Completed", annotations[0].Review.State);
            Assert.Equal("Privevik", annotations[1].Author);
        }

        [Fact]
        public void UpdateAnnotationDetailsEditsTheSelectedAnnotationAndItsComments()
        {
            Click("AddTextMarkupAnnotation");
            Click("AddShapeAnnotation");
            Change("#Author", "Reviewer");
            Change("#Comment", "Looked at");
            Change("select#Status", "Accepted");

            Click("UpdateAnnotationDetails");
            Assert.DoesNotContain(Annotations(), a => a.Author == "Reviewer");

            cut.FindAll(".pdf-annotations > li")[1].Click();
            Click("UpdateAnnotationDetails");

            var underline = Annotations()[1];
            Assert.Equal("Reviewer", underline.Author);
            Assert.Equal("Looked at", underline.Note);
            Assert.Equal(0.2, underline.Opacity);
            Assert.Equal("Accepted", underline.Review.State);
            Assert.Equal(new[] { "PrivevikEdited", "ReplyComment1", "ReplyComment2" }, underline.Comments.Select(c => c.Note));
            Assert.Equal(new[] { "Edited", "Who", "ZenleDor" }, underline.Comments.Select(c => c.Author));
            Assert.Equal("Cancelled", underline.Comments[0].State);
            Assert.Equal("Accepted", underline.Comments[2].Review.State);
            Assert.Equal("Privevik", Annotations()[2].Author);

            cut.FindAll(".pdf-annotations > li")[3].Click();
            Click("UpdateAnnotationDetails");

            Assert.Equal(new[] { "ReplyComment1", "ReplyComment2" }, Annotations()[3].Comments.Select(c => c.Note));
        }

        [Fact]
        public void AddShapeAnnotationAddsALineWithItsHeadsAndValues()
        {
            Change("#VertexX1", "200");
            Change("#LineHeadStart", "OpenArrow");
            Change("#LineHeadEnd", "Diamond");
            Change("#Opacity", "50");
            Change("#FillColor", "#ff0000");
            Change("#StrokeColor", "#00ff00");
            Change("#Thickness", "3");
            Change("#Thickness", "");
            Change("#IsPrint", false);
            Change("#StrokeColor", true, 1);
            Change("#AddAuthor", "Maker");

            Click("AddShapeAnnotation");

            var line = Annotations().Single();
            Assert.Equal(AnnotationType.Line, line.Type);
            Assert.Equal(LineHeadStyle.OpenArrow, line.LineHeadStart);
            Assert.Equal(LineHeadStyle.Diamond, line.LineHeadEnd);
            Assert.Equal(new[] { (10d, 10d), (200d, 10d) }, line.VertexPoints.Select(v => (v.X, v.Y)));
            Assert.Equal(0.5, line.Opacity);
            Assert.Equal("#ff0000", line.FillColor);
            Assert.Equal("#00ff00", line.StrokeColor);
            Assert.Equal(3, line.Thickness);
            Assert.False(line.IsPrint);
            Assert.True(line.IsLock);
            Assert.Equal("Maker", line.Author);
            Assert.Equal("NewComment", line.Note);
            Assert.Equal(new[] { AllowedInteraction.Select, AllowedInteraction.Delete }, line.AllowedInteractions);
            Assert.Null(line.Comments);
        }

        [Fact]
        public void AddShapeAnnotationAddsAPolygonFromCollectedPointsAndARectangleFromItsBounds()
        {
            Change("select#Status", "Polygon", 1);
            Change("#VertexX", "20");
            Click("AddVertexPoint");
            Change("#VertexX", "60");
            Change("#VertexY", "40");
            Click("AddVertexPoint");
            Change("#IsReplyAdd", true);
            Click("AddShapeAnnotation");

            Change("select#Status", "Rectangle", 1);
            Change("#X", "5");
            Change("#Width", "50");
            Change("#Height", "20");
            Click("AddShapeAnnotation");

            Change("select#Status", "Polygon", 1);
            Click("AddShapeAnnotation");

            var annotations = Annotations();
            Assert.Equal(AnnotationType.Polygon, annotations[0].Type);
            Assert.Equal(new[] { (20d, 10d), (60d, 40d) }, annotations[0].VertexPoints.Select(v => (v.X, v.Y)));
            var reply = annotations[0].Comments.Single();
            Assert.Equal(("Guest", "ReplyComment"), (reply.Author, reply.Note));
            Assert.Equal(AnnotationType.Rectangle, annotations[1].Type);
            Assert.Equal((5d, 0d, 50d, 20d), (annotations[1].Bound.X, annotations[1].Bound.Y, annotations[1].Bound.Width, annotations[1].Bound.Height));
            Assert.Null(annotations[1].VertexPoints);
            Assert.Empty(annotations[2].VertexPoints);
        }
    }
}
