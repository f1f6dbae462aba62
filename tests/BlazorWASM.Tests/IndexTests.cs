/*
 * These tests render the Index page and drive it through its buttons and inputs. They then read
 * the annotations held by its PDF viewer and compare their fields. xUnit builds a new class
 * instance for each test, so each test works on its own render. Tests that update or copy
 * annotations first press an add button, because those actions work on annotations already in the
 * viewer. Click, Change and Annotations are the only ways the tests reach the page.
 */
using BlazorWASM.Pages;
using Bunit;
using Syncfusion.Blazor.SfPdfViewer;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace BlazorWASM.Tests
{
    /// <summary>
    /// The PDF page's buttons and inputs, checked by the annotations that its viewer then holds.
    /// </summary>
    public class IndexTests : BunitContext
    {
        /// <summary>
        /// The rendered page that all three helpers search; it is set once in the constructor.
        /// </summary>
        private readonly IRenderedComponent<Index> cut;

        public IndexTests()
        {
            cut = Render<Index>();
        }

        private async Task Click(string text)
        {
            // Single throws if no button, or more than one, has exactly this text. A renamed or
            // duplicated label therefore fails the test here instead of clicking the wrong button.
            await cut.FindAll("button").Single(b => b.TextContent == text).ClickAsync();
        }

        private async Task Change(string selector, object value, int index = 0)
        {
            // The index picks one of several elements that match the same selector. For example,
            // index 1 of "select#Status" is the shape-type dropdown, not the review-status one.
            await cut.FindAll(selector)[index].ChangeAsync(value);
        }

        private List<PdfAnnotation> Annotations()
        {
            // Blocks on the task's Result to get a plain list. The assertions index into it in the
            // viewer's own order.
            return cut.FindComponent<SfPdfViewer2>().Instance.GetAnnotationsAsync().Result;
        }

        [Fact]
        public async Task AddTextMarkupAddsAHighlightAnUnderlineAndAStrikethrough()
        {
            await Click("AddTextMarkupAnnotation");

            var annotations = Annotations();
            // Fixes the order highlight, underline, strikethrough; later tests rely on index 1
            // being the underline.
            Assert.Equal(new AnnotationType?[] { AnnotationType.Highlight, AnnotationType.Underline, AnnotationType.Strikethrough }, annotations.Select(a => a.Type));
            // Three distinct ids among three annotations means no two share an id.
            Assert.Equal(3, annotations.Select(a => a.Id).Distinct().Count());
            Assert.Equal(new string[] { null, "Privevik", "Privevik" }, annotations.Select(a => a.Author));
            Assert.Equal(new[] { "Cancelled", "Completed", "Completed" }, annotations.Select(a => a.Review.State));
            Assert.Equal(new[] { false, true, true }, annotations.Select(a => a.IsPrint));
            Assert.Equal(new[] { false, false, true }, annotations.Select(a => a.IsLock));
            Assert.Equal("Underline text while loading a document in the PDF Viewer.", annotations[1].TextMarkupContent);
            // Each annotation has exactly one bound rectangle, and its X is compared as an exact
            // double.
            Assert.Equal(new[] { 98.0625, 98.04998779296875, 97.3375244140625 }, annotations.Select(a => a.Bounds.Single().X));
            Assert.Equal("MySelf", annotations[2].Comments[0].Author);
        }

        [Fact]
        public async Task AddMultiLineTextMarkupAddsAFourLineHighlightAndUnderline()
        {
            await Click("AddMultiLineTextMarkup");

            var annotations = Annotations();
            Assert.Equal(new AnnotationType?[] { AnnotationType.Highlight, AnnotationType.Underline }, annotations.Select(a => a.Type));
            // Both annotations span four lines, so each holds four bound rectangles.
            Assert.All(annotations, a => Assert.Equal(4, a.Bounds.Count));
            Assert.Equal("#ffff00", annotations[0].Color);
            Assert.True(annotations[1].IsLock);
        }

        [Fact]
        public async Task AddGetedAnnotationAddsTheFirstAnnotationAgainUnderANewId()
        {
            await Click("AddTextMarkupAnnotation");
            // GetAnnotation must run before AddGetedAnnotation, which appends a copy at index 3
            // with the same type and review state but a new id.
            await Click("GetAnnotation");
            await Click("AddGetedAnnotation");

            var annotations = Annotations();
            Assert.Equal(4, annotations.Count);
            Assert.Equal(AnnotationType.Highlight, annotations[3].Type);
            Assert.Equal("Cancelled", annotations[3].Review.State);
            Assert.NotEqual(annotations[0].Id, annotations[3].Id);
        }

        [Fact]
        public async Task UpdateAnnotationEditsTheFirstAnnotation()
        {
            await Click("AddTextMarkupAnnotation");
            await Click("UpdateAnnotation");

            var annotations = Annotations();
            Assert.Equal("LanviDex", annotations[0].Author);
            Assert.Equal("#0000FF", annotations[0].Color);
            Assert.Equal(0.2, annotations[0].Opacity);
            Assert.Equal("Check", annotations[0].Note);
            Assert.Equal("Completed", annotations[0].Review.State);
            // The second annotation keeps its author, so the update touched only index 0.
            Assert.Equal("Privevik", annotations[1].Author);
        }

        [Fact]
        public async Task UpdateAnnotationDetailsEditsTheSelectedAnnotationAndItsComments()
        {
            await Click("AddTextMarkupAnnotation");
            await Click("AddShapeAnnotation");
            await Change("#Author", "Reviewer");
            await Change("#Comment", "Looked at");
            await Change("select#Status", "Accepted");

            await Click("UpdateAnnotationDetails");
            // No list item is selected yet, so the first update changes nothing.
            Assert.DoesNotContain(Annotations(), a => a.Author == "Reviewer");

            // Clicking list item 1 selects annotation 1, the underline.
            await cut.FindAll(".pdf-annotations > li")[1].ClickAsync();
            await Click("UpdateAnnotationDetails");

            var underline = Annotations()[1];
            Assert.Equal("Reviewer", underline.Author);
            Assert.Equal("Looked at", underline.Note);
            // Opacity becomes 0.2 even though no opacity input was changed in this test.
            Assert.Equal(0.2, underline.Opacity);
            Assert.Equal("Accepted", underline.Review.State);
            Assert.Equal(new[] { "PrivevikEdited", "ReplyComment1", "ReplyComment2" }, underline.Comments.Select(c => c.Note));
            Assert.Equal(new[] { "Edited", "Who", "ZenleDor" }, underline.Comments.Select(c => c.Author));
            Assert.Equal("Cancelled", underline.Comments[0].State);
            Assert.Equal("Accepted", underline.Comments[2].Review.State);
            Assert.Equal("Privevik", Annotations()[2].Author);

            // Item 3 is the shape added above; after the update, its comments hold just the two
            // replies.
            await cut.FindAll(".pdf-annotations > li")[3].ClickAsync();
            await Click("UpdateAnnotationDetails");

            Assert.Equal(new[] { "ReplyComment1", "ReplyComment2" }, Annotations()[3].Comments.Select(c => c.Note));
        }

        [Fact]
        public async Task AddShapeAnnotationAddsALineWithItsHeadsAndValues()
        {
            await Change("#VertexX1", "200");
            await Change("#LineHeadStart", "OpenArrow");
            await Change("#LineHeadEnd", "Diamond");
            await Change("#Opacity", "50");
            await Change("#FillColor", "#ff0000");
            await Change("#StrokeColor", "#00ff00");
            await Change("#Thickness", "3");
            // Clearing the field leaves the earlier 3 in place, as the assertion on Thickness
            // shows.
            await Change("#Thickness", "");
            await Change("#IsPrint", false);
            // The second element matching #StrokeColor takes a boolean, so it is a checkbox
            // separate from the colour input.
            await Change("#StrokeColor", true, 1);
            await Change("#AddAuthor", "Maker");

            await Click("AddShapeAnnotation");

            var line = Annotations().Single();
            Assert.Equal(AnnotationType.Line, line.Type);
            Assert.Equal(LineHeadStyle.OpenArrow, line.LineHeadStart);
            Assert.Equal(LineHeadStyle.Diamond, line.LineHeadEnd);
            // Only VertexX1 was changed to 200; the other coordinates stay at 10.
            Assert.Equal(new[] { (10d, 10d), (200d, 10d) }, line.VertexPoints.Select(v => (v.X, v.Y)));
            // An Opacity input of 50 becomes 0.5.
            Assert.Equal(0.5, line.Opacity);
            Assert.Equal("#ff0000", line.FillColor);
            Assert.Equal("#00ff00", line.StrokeColor);
            Assert.Equal(3, line.Thickness);
            Assert.False(line.IsPrint);
            Assert.True(line.IsLock);
            Assert.Equal("Maker", line.Author);
            Assert.Equal("NewComment", line.Note);
            Assert.Equal(new[] { AllowedInteraction.Select, AllowedInteraction.Delete }, line.AllowedInteractions);
            // No reply was requested, so Comments stays null.
            Assert.Null(line.Comments);
        }

        [Fact]
        public async Task AddShapeAnnotationAddsAPolygonFromCollectedPointsAndARectangleFromItsBounds()
        {
            await Change("select#Status", "Polygon", 1);
            // VertexY is untouched here, so the first point is (20, 10); the next one is (60, 40).
            await Change("#VertexX", "20");
            await Click("AddVertexPoint");
            await Change("#VertexX", "60");
            await Change("#VertexY", "40");
            await Click("AddVertexPoint");
            // Asks for one reply, which is added as the "Guest" comment.
            await Change("#IsReplyAdd", true);
            await Click("AddShapeAnnotation");

            await Change("select#Status", "Rectangle", 1);
            // Y is never set, so the rectangle's Bound.Y is 0.
            await Change("#X", "5");
            await Change("#Width", "50");
            await Change("#Height", "20");
            await Click("AddShapeAnnotation");

            await Change("select#Status", "Polygon", 1);
            // The collected points were used by the first polygon. This polygon therefore gets an
            // empty vertex list, not a null one.
            await Click("AddShapeAnnotation");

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
