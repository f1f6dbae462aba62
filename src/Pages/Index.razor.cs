/*
 * Renders a page that hosts an SfPdfViewer2 next to a side panel of form controls, and uses button
 * clicks to drive the viewer's annotation API. BuildRenderTree builds the whole DOM by hand
 * through small helpers, and each helper takes a base sequence number. The change handlers copy
 * each control's value into private fields. The click handlers later read those fields and either
 * build new PdfAnnotation objects for AddAnnotationAsync, or fetch existing ones through
 * GetAnnotationsAsync, change them and return them through EditAnnotationAsync. The viewer
 * reference is captured during rendering, and the selected annotation's id arrives through the
 * viewer's AnnotationSelected event, so the details editor needs the user to select an annotation
 * first.
 */
namespace BlazorWASM.Pages
{
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.JSInterop;
    using Syncfusion.Blazor.SfPdfViewer;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Routed at the site root and built entirely in code. BuildRenderTree emits every element,
    /// attribute and event binding itself.
    /// </summary>
    [Route("/")]
    public class Index: ComponentBase
    {
        /// <summary>
        /// The style of the text and number inputs
        /// </summary>
        private const string InputStyle = "text-align: left; font-family: Helvetica;height: 25px; width: 200px;";

        /// <summary>
        /// The style of the drop-down lists
        /// </summary>
        private const string SelectStyle = "font-family: Helvetica;  height: 25px; width: 200px;";

        /// <summary>
        /// The border array
        /// </summary>
        private int[] BorderArray = new int[] { 10 };

        /// <summary>
        /// PdfAnnotationModel 
        /// </summary>
        private PdfAnnotation pdfAnnotation = new PdfAnnotation();

        /// <summary>
        /// Holds the annotation captured by GetAnnotation, which AddGetedAnnotation adds again.
        /// Until GetAnnotation finds at least one annotation, this stays a freshly constructed
        /// PdfAnnotation, and that object is what AddGetedAnnotation would submit.
        /// </summary>
        private PdfAnnotation getpdfAnnotation = new PdfAnnotation();

        /// <summary>
        /// PdfAnnotationModel 
        /// </summary>
        private PdfAnnotation selectedAnnotation = new PdfAnnotation();

        /// <summary>
        /// Name of the shape picked in the drop-down. BuildRenderTree compares it to decide which
        /// position inputs to show. AddShapeAnnotation parses it with
        /// Enum.Parse&lt;AnnotationType&gt;, so each option text must equal an AnnotationType
        /// member name, or Enum.Parse throws ArgumentException.
        /// </summary>
        private string ShapeAnnotation = "Line";

        /// <summary>
        /// The member vertex X
        /// </summary>
        private double VertexX = 10;

        /// <summary>
        /// The member vertex Y
        /// </summary>
        private double VertexY = 10;

        /// <summary>
        /// The member vertex X1.
        /// </summary>
        private double VertexX1 = 110;

        /// <summary>
        /// The member vertex Y1.
        /// </summary>
        private double VertexY1 = 10;

        /// <summary>
        /// The member opacity
        /// </summary>
        private double Opacity = 100;

        /// <summary>
        /// The member Thickness
        /// </summary>
        private int Thickness = 1;

        /// <summary>
        /// The member print
        /// </summary>
        private bool IsPrint = true;

        /// <summary>
        /// The member fill color
        /// </summary>
        private string FillColor = "";

        /// <summary>
        /// The member stroke color
        /// </summary>
        private string StrokeColor = "";

        /// <summary>
        /// The member author
        /// </summary>
        private string Author = "Guest";

        /// <summary>
        /// The member comment
        /// </summary>
        private string Comment = "NewComment";

        /// <summary>
        /// The member state
        /// </summary>
        private string State = "";

        /// <summary>
        /// The member add author
        /// </summary>
        private string AddAuthor = "Guest";

        /// <summary>
        /// The member add state
        /// </summary>
        private string AddState = "";

        /// <summary>
        /// The member add comment
        /// </summary>
        private string AddComment = "NewComment";

        /// <summary>
        /// The member add reply author
        /// </summary>
        private string AddReplyAuthor = "Guest";

        /// <summary>
        /// The member add reply state
        /// </summary>
        private string AddReplyState = "";

        /// <summary>
        /// The member add reply comment
        /// </summary>
        private string AddReplyComment = "ReplyComment";

        /// <summary>
        /// The member is add reply
        /// </summary>
        private bool IsAddReply = false;

        /// <summary>
        /// The member x
        /// </summary>
        private double X = 0;

        /// <summary>
        /// The member y
        /// </summary>
        private double Y = 0;

        /// <summary>
        /// The member width
        /// </summary>
        private double Width = 0;

        /// <summary>
        /// The member height
        /// </summary>
        private double Height = 0;

        /// <summary>
        /// The selected annotation identifier
        /// </summary>
        private string SelectedAnnotationId = "";

        /// <summary>
        /// The is lock
        /// </summary>
        private bool IsLock = false;

        /// <summary>
        /// The member LineHeadStart
        /// </summary>
        private string LineHeadStart = "None";

        /// <summary>
        /// The member LineHeadEnd
        /// </summary>
        private string LineHeadEnd = "None";

        /// <summary>
        /// The page number
        /// </summary>
        private int PageNumber = 0;

        /// <summary>
        /// The vertex point string
        /// </summary>
        private string vertexPointString = "";

        /// <summary>
        /// The vertex point
        /// </summary>
        private List<VertexPoint> VertexPoints = new List<VertexPoint>();

        /// <summary>
        /// The vertex point count
        /// </summary>
        private int vertexPointCount = 0;

        /// <summary>
        /// The allowed interactions.
        /// </summary>
        private List<AllowedInteraction> allowedInteractions = new List<AllowedInteraction> { AllowedInteraction.Delete };

        /// <summary>
        /// The SfPdfViewer
        /// </summary>
        public SfPdfViewer2 sfPdfViewer2;

        /// <summary>
        /// Emits a row of test buttons, then a table whose left cell holds the viewer and whose
        /// right cell holds the form. Each helper consumes a fixed block of sequence numbers above
        /// its base: AddButton +0..+2, AddInput +0..+9, OpenSelect +0..+6 and AddOption +0..+3.
        /// Bases are spaced so that no two frames share a number. Blazor's diffing treats sequence
        /// numbers as source positions, so a new control needs its own unused range.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The outer container stays open until the final run of CloseElement calls at the end
            // of the method.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "position:absolute;width:100%;height:100%");
            // Each button is followed by a literal space at base+3, just past the three numbers
            // AddButton uses.
            AddButton(builder, 10, "AddTextMarkupAnnotation", AddTextMarkup);
            builder.AddMarkupContent(13, " ");
            AddButton(builder, 20, "AddMultiLineTextMarkup", AddMultiLineTextMarkup);
            builder.AddMarkupContent(23, " ");
            AddButton(builder, 30, "GetAnnotation", GetAnnotation);
            builder.AddMarkupContent(33, " ");
            AddButton(builder, 40, "AddGetedAnnotation", AddGetedAnnotation);
            builder.AddMarkupContent(43, " ");
            AddButton(builder, 50, "UpdateAnnotation", UpdateAnnotation);
            builder.AddMarkupContent(53, " ");

            // The table, its single row and, later, the right-hand cell are left open across all
            // the form-building code below. They are closed only at the end of the method.
            builder.OpenElement(60, "table");
            builder.AddAttribute(61, "style", "position:absolute;width:100%;height:100%");
            builder.OpenElement(62, "tr");

            builder.OpenElement(63, "td");
            builder.AddAttribute(64, "style", "width:80%;height:60%;vertical-align:top");
            // The viewer loads Annotations.pdf with its comment panel visible. BuildViewerSettings
            // supplies its child settings components and event bindings.
            builder.OpenComponent<SfPdfViewer2>(65);
            builder.AddAttribute(66, "Height", "700px");
            builder.AddAttribute(67, "Width", "100%");
            builder.AddAttribute(68, "DocumentPath", "Annotations.pdf");
            builder.AddAttribute(69, "CommentPanelVisible", true);
            builder.AddAttribute(70, "ChildContent", (RenderFragment)BuildViewerSettings);
            // Stores the rendered viewer instance in sfPdfViewer2. This happens only during
            // rendering, so each click handler that calls into the viewer depends on the first
            // render having completed.
            builder.AddComponentReferenceCapture(71, viewer => sfPdfViewer2 = (SfPdfViewer2)viewer);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(80, "td");
            builder.AddAttribute(81, "style", "width:20%");
            builder.OpenElement(82, "div");

            // These two inputs have no value attribute, so they start empty in the browser even
            // though Author and Comment start with non-empty defaults. The fields change only when
            // the user edits an input.
            AddInput(builder, 90, "Author: ", "text", "Author", null, AuthorChange);
            AddInput(builder, 100, "Comment: ", "text", "Comment", null, CommentChange);

            // OpenSelect leaves its div and select open so the options land inside the select. The
            // two CloseElement calls after the options close the select and then the div. Each
            // OpenSelect call below follows the same open, fill, close-twice pattern.
            OpenSelect(builder, 110, "Status: ", "state", "Status", StatusChange);
            // The first state option has no text, so an empty status can be chosen and
            // StatusChange can store an empty string.
            AddStateOptions(builder, 120);
            builder.CloseElement();
            builder.CloseElement();

            // Writes the side-panel author, comment and status onto the annotation last reported
            // as selected.
            AddButton(builder, 150, "UpdateAnnotationDetails", UpdateAnnotationDetails);

            // Changing this drop-down runs ShapeChange, which also discards any collected polygon
            // vertices. Blazor then re-renders, so the conditional blocks below switch to the
            // inputs for the new shape.
            OpenSelect(builder, 160, "Add Shape Annotation: ", "state", "Status", ShapeChange);
            AddOption(builder, 170, "Line");
            AddOption(builder, 174, "Arrow");
            AddOption(builder, 178, "Rectangle");
            AddOption(builder, 182, "Circle");
            AddOption(builder, 186, "Polygon");
            builder.CloseElement();
            builder.CloseElement();

            // Opacity is entered on a 0–100 scale. AddShapeAnnotation divides it by 100 before
            // use.
            AddInput(builder, 190, "Shape Opacity: ", "number", "Opacity", "100", OpacityChange, "0", "100");
            AddInput(builder, 200, "Shape FilColor: ", "color", "FillColor", null, FillColorChange, "0", "100");

            // The blocks below are chosen by ShapeAnnotation, and each has its own sequence range.
            // Rectangle and Circle use the bounding box fields X, Y, Width and Height.
            if (ShapeAnnotation == "Rectangle" || ShapeAnnotation == "Circle")
            {
                AddInput(builder, 210, "Shape X Position: ", "number", "X", "0", XChange);
                AddInput(builder, 220, "Shape Y Position: ", "number", "Y", "0", YChange);
                AddInput(builder, 230, "Shape Width Position: ", "number", "Width", "0", WidthChange);
                AddInput(builder, 240, "Shape Height Position: ", "number", "Height", "0", HeightChange);
            }

            // Line and Arrow use exactly two endpoints, VertexX/VertexY and VertexX1/VertexY1. The
            // value attributes mirror those fields' initial values.
            if (ShapeAnnotation == "Line" || ShapeAnnotation == "Arrow")
            {
                AddInput(builder, 250, "Vertex[0] X Position: ", "number", "VertexX", "10", VertexXChange);
                AddInput(builder, 260, "Vertex[0] Y Position: ", "number", "VertexY", "10", VertexYChange);
                AddInput(builder, 270, "Vertex[1] X Position: ", "number", "VertexX1", "110", VertexX1Change);
                AddInput(builder, 280, "Vertex[1] Y Position: ", "number", "VertexY1", "10", VertexY1Change);
            }

            // Polygon reuses VertexX and VertexY as a staging point. AddVertexPoint appends the
            // current pair to VertexPoints and to the listing shown in the div, so the user enters
            // a point, clicks, and repeats for each vertex.
            if (ShapeAnnotation == "Polygon")
            {
                AddInput(builder, 290, "Vertex X Position: ", "number", "VertexX", "10", VertexXChange);
                AddInput(builder, 300, "Vertex Y Position: ", "number", "VertexY", "10", VertexYChange);
                builder.OpenElement(310, "div");
                builder.AddContent(311, vertexPointString);
                builder.CloseElement();
                AddButton(builder, 320, "AddVertexPoint", AddVertexPoint);
            }

            // The line-head selects appear for both Line and Arrow, but AddShapeAnnotation applies
            // the chosen heads only when the type is Line.
            if (ShapeAnnotation == "Line" || ShapeAnnotation == "Arrow")
            {
                OpenSelect(builder, 330, "LineHeadStart: ", "LineHeadStart", "LineHeadStart", LineHeadStartChange);
                AddLineHeadOptions(builder, 340);
                builder.CloseElement();
                builder.CloseElement();

                OpenSelect(builder, 370, "LineHeadEnd: ", "LineHeadEnd", "LineHeadEnd", LineHeadEndChange);
                AddLineHeadOptions(builder, 380);
                builder.CloseElement();
                builder.CloseElement();
            }

            // The 0–12 range is expressed only as the input's min and max attributes.
            // ThicknessChange parses the text with int.Parse.
            AddInput(builder, 410, "Shape Thickness: ", "number", "Thickness", "1", ThicknessChange, "0", "12");
            AddInput(builder, 420, "Shape StrokeColor: ", "color", "StrokeColor", null, StrokeColorChange);

            // The print checkbox is written out directly instead of through AddInput because it
            // needs the checked attribute, which matches IsPrint's initial true.
            builder.OpenElement(430, "div");
            builder.AddMarkupContent(431, "Annotation IsPrint: ");
            builder.OpenElement(432, "input");
            builder.AddAttribute(433, "type", "checkbox");
            builder.AddAttribute(434, "value", "1");
            builder.AddAttribute(435, "checked", "checked");
            builder.AddAttribute(436, "id", "IsPrint");
            builder.AddAttribute(437, "style", InputStyle);
            builder.AddAttribute(438, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, PrintChange));
            builder.CloseElement();
            builder.CloseElement();

            // Going through AddInput, this checkbox starts unchecked, which matches IsLock's
            // initial false.
            AddInput(builder, 440, "Annotation IsLocked: ", "checkbox", "StrokeColor", null, LockChange);

            // Groups the fields that AddShapeAnnotation copies into the new annotation's author,
            // note and review state, plus the optional reply. The group is closed after the reply
            // block.
            builder.OpenElement(450, "div");
            builder.AddMarkupContent(451, "Annotation AddComment: ");
            AddInput(builder, 460, "Author: ", "text", "AddAuthor", "Guest", AddAuthorChange);
            AddInput(builder, 470, "Comment: ", "text", "AddComment", "NewComment", AddCommentChange);

            OpenSelect(builder, 480, "Status: ", "Addstate", "AddStatus", AddStatusChange);
            AddStateOptions(builder, 490);
            builder.CloseElement();
            builder.CloseElement();

            // Toggling this checkbox re-renders the form, which shows or hides the reply fields
            // below.
            AddInput(builder, 520, "IsReplyAdd: ", "checkbox", "IsReplyAdd", null, IsAddReplyCommentChange);

            if (IsAddReply)
            {
                AddInput(builder, 530, "Author: ", "text", "AddReplyAuthor", "Guest", AddReplyAuthorChange);
                AddInput(builder, 540, "Comment: ", "text", "AddReplyComment", "NewComment", AddReplyCommentChange);

                OpenSelect(builder, 550, "Status: ", "AddReplystate", "AddReplyStatus", AddReplyStatusChange);
                AddStateOptions(builder, 560);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            // Builds and submits a shape annotation from all the fields gathered above.
            AddButton(builder, 590, "AddShapeAnnotation", AddShapeAnnotation);

            // These calls unwind the elements still open from the side panel div and cell,
            // table row, table and outer div.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Provides the viewer's child content: default settings for underline, highlight, general
        /// and line annotations, plus a PdfViewerEvents component that routes the viewer's added,
        /// selected and property-changed notifications to this component. Sequence numbers restart
        /// from 0 because this fragment is rendered by its own builder.
        /// </summary>
        private void BuildViewerSettings(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PdfViewerUnderlineSettings>(0);
            builder.CloseComponent();
            builder.OpenComponent<PdfViewerHighlightSettings>(1);
            builder.AddAttribute(2, "Color", "#00ff00");
            builder.CloseComponent();
            builder.OpenComponent<PdfViewerAnnotationSettings>(3);
            builder.AddAttribute(4, "Author", "Annotation");
            builder.CloseComponent();
            builder.OpenComponent<PdfViewerLineSettings>(5);
            builder.AddAttribute(6, "Author", "Privevik");
            builder.AddAttribute(7, "LineHeadStartStyle", LineHeadStyle.Butt);
            builder.AddAttribute(8, "LineHeadEndStyle", LineHeadStyle.Closed);
            builder.CloseComponent();
            builder.OpenComponent<PdfViewerEvents>(9);
            // Among these bindings, AnnotationSelected is the one that later handlers rely on.
            // AnnotationSelectedEvent records the id that UpdateAnnotationDetails searches for.
            builder.AddAttribute(10, "AnnotationAdded", EventCallback.Factory.Create<AnnotationAddEventArgs>(this, AddAnnotationEvent));
            builder.AddAttribute(11, "AnnotationSelected", EventCallback.Factory.Create<AnnotationSelectEventArgs>(this, AnnotationSelectedEvent));
            builder.AddAttribute(12, "AnnotationPropertiesChanged", EventCallback.Factory.Create<AnnotationPropertiesChangeEventArgs>(this, PropertiesChanged));
            builder.CloseComponent();
        }

        /// <summary>
        /// Writes a button using sequence..sequence+2. The parameterless Action is wrapped in an
        /// EventCallback for MouseEventArgs. Because the receiver is this component, Blazor
        /// re-renders it after the handler returns.
        /// </summary>
        private void AddButton(RenderTreeBuilder builder, int sequence, string text, Action onClick)
        {
            builder.OpenElement(sequence, "button");
            builder.AddAttribute(sequence + 1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddContent(sequence + 2, text);
            builder.CloseElement();
        }

        /// <summary>
        /// Writes a labelled input inside a div and reserves sequence..sequence+9 even when
        /// optional attributes are skipped, so each attribute keeps a fixed number for the same
        /// call. value, min and max are emitted only when non-null. onchange passes the raw
        /// ChangeEventArgs to the handler.
        /// </summary>
        private void AddInput(RenderTreeBuilder builder, int sequence, string label, string type, string id, string value, Action<ChangeEventArgs> onChange, string min = null, string max = null)
        {
            builder.OpenElement(sequence, "div");
            builder.AddMarkupContent(sequence + 1, label);
            builder.OpenElement(sequence + 2, "input");
            builder.AddAttribute(sequence + 3, "type", type);
            builder.AddAttribute(sequence + 4, "id", id);
            if (value != null)
            {
                builder.AddAttribute(sequence + 5, "value", value);
            }
            if (min != null)
            {
                builder.AddAttribute(sequence + 6, "min", min);
            }
            if (max != null)
            {
                builder.AddAttribute(sequence + 7, "max", max);
            }
            builder.AddAttribute(sequence + 8, "style", InputStyle);
            builder.AddAttribute(sequence + 9, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, onChange));
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Opens a div and a select and leaves both open, using sequence..sequence+6. The caller
        /// adds options and must then call CloseElement twice.
        /// </summary>
        private void OpenSelect(RenderTreeBuilder builder, int sequence, string label, string name, string id, Action<ChangeEventArgs> onChange)
        {
            builder.OpenElement(sequence, "div");
            builder.AddMarkupContent(sequence + 1, label);
            builder.OpenElement(sequence + 2, "select");
            builder.AddAttribute(sequence + 3, "name", name);
            builder.AddAttribute(sequence + 4, "id", id);
            builder.AddAttribute(sequence + 5, "style", SelectStyle);
            builder.AddAttribute(sequence + 6, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, onChange));
        }

        /// <summary>
        /// Writes one option using sequence..sequence+3. With null text the option has no content,
        /// which gives a blank entry. The selected flag marks it as initially chosen.
        /// </summary>
        private static void AddOption(RenderTreeBuilder builder, int sequence, string text, bool selected = false)
        {
            builder.OpenElement(sequence, "option");
            if (selected)
            {
                builder.AddAttribute(sequence + 1, "selected", "selected");
            }
            builder.AddAttribute(sequence + 2, "class", "e-dropdownSelect");
            if (text != null)
            {
                builder.AddContent(sequence + 3, text);
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Writes a blank option followed by the five review states, stepping by 4 to match
        /// AddOption's block. A call therefore spans sequence..sequence+23, so the next control
        /// must start at least 24 higher. For example, the call at base 120 ends at 143 and the
        /// following button starts at 150.
        /// </summary>
        private static void AddStateOptions(RenderTreeBuilder builder, int sequence)
        {
            AddOption(builder, sequence, null);
            AddOption(builder, sequence + 4, "None");
            AddOption(builder, sequence + 8, "Accepted");
            AddOption(builder, sequence + 12, "Cancelled");
            AddOption(builder, sequence + 16, "Completed");
            AddOption(builder, sequence + 20, "Rejected");
        }

        /// <summary>
        /// Writes the six line-head styles with the same 4-step spacing, spanning
        /// sequence..sequence+23. ClosedArrow is preselected whenever the shape is not Line, which
        /// inside the Line/Arrow block means Arrow. AddShapeAnnotation parses these texts with
        /// Enum.Parse&lt;LineHeadStyle&gt;, so they must match that enum's member names.
        /// </summary>
        private void AddLineHeadOptions(RenderTreeBuilder builder, int sequence)
        {
            AddOption(builder, sequence, "None");
            AddOption(builder, sequence + 4, "OpenArrow");
            AddOption(builder, sequence + 8, "ClosedArrow", ShapeAnnotation != "Line");
            AddOption(builder, sequence + 12, "Square");
            AddOption(builder, sequence + 16, "Diamond");
            AddOption(builder, sequence + 20, "Round");
        }

        /// <summary>
        /// Does no post-render work and returns a completed task.
        /// </summary>
        protected override Task OnAfterRenderAsync(bool firstrender)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// The text and select handlers store Value.ToString() without the HasValue check, so
        /// clearing a text field stores an empty string.
        /// </summary>
        public void AuthorChange(ChangeEventArgs changeEventArgs)
        {
            Author = changeEventArgs.Value.ToString();
        }

        public void CommentChange(ChangeEventArgs changeEventArgs)
        {
            Comment = changeEventArgs.Value.ToString();
        }

        public void StatusChange(ChangeEventArgs changeEventArgs)
        {
            State = changeEventArgs.Value.ToString();
        }

        public void AddAuthorChange(ChangeEventArgs changeEventArgs)
        {
            AddAuthor = changeEventArgs.Value.ToString();
        }

        public void AddCommentChange(ChangeEventArgs changeEventArgs)
        {
            AddComment = changeEventArgs.Value.ToString();
        }

        public void AddStatusChange(ChangeEventArgs changeEventArgs)
        {
            AddState = changeEventArgs.Value.ToString();
        }

        public void LineHeadStartChange(ChangeEventArgs changeEventArgs)
        {
            LineHeadStart = changeEventArgs.Value.ToString();
        }

        public void LineHeadEndChange(ChangeEventArgs changeEventArgs)
        {
            LineHeadEnd = changeEventArgs.Value.ToString();
        }

        public void AddReplyAuthorChange(ChangeEventArgs changeEventArgs)
        {
            AddReplyAuthor = changeEventArgs.Value.ToString();
        }

        public void AddReplyCommentChange(ChangeEventArgs changeEventArgs)
        {
            AddReplyComment = changeEventArgs.Value.ToString();
        }

        public void AddReplyStatusChange(ChangeEventArgs changeEventArgs)
        {
            AddReplyState = changeEventArgs.Value.ToString();
        }

        /// <summary>
        /// The checkbox's change value is turned into text and parsed with bool.Parse, which
        /// accepts only true or false in any letter case and throws FormatException otherwise.
        /// </summary>
        public void IsAddReplyCommentChange(ChangeEventArgs changeEventArgs)
        {
            IsAddReply = bool.Parse(changeEventArgs.Value.ToString());
        }

        /// <summary>
        /// Besides recording the shape, resets the polygon vertex count, list and displayed listing
        /// together, so the numbering in the listing stays in step with VertexPoints. A new list is
        /// assigned instead of clearing the old one, so a list already given to an earlier
        /// annotation is left as it was.
        /// </summary>
        public void ShapeChange(ChangeEventArgs changeEventArgs)
        {
            ShapeAnnotation = changeEventArgs.Value.ToString();
            vertexPointCount = 0;
            VertexPoints = new List<VertexPoint>();
            vertexPointString = "";
        }

        /// <summary>
        /// Returns true only for a non-null event carrying a value whose text is non-empty. The
        /// numeric, color and checkbox handlers below use it so that an emptied input keeps the
        /// previous field value. For example, clearing the X input leaves X at its last number.
        /// </summary>
        private static bool HasValue(ChangeEventArgs changeEventArgs)
        {
            return changeEventArgs != null && changeEventArgs.Value != null && changeEventArgs.Value.ToString() != "";
        }

        /// <summary>
        /// double.Parse uses the current culture and throws FormatException on non-numeric text.
        /// HasValue screens out only null and empty values.
        /// </summary>
        public void XChange(ChangeEventArgs changeEventArgs)
        {
            if (HasValue(changeEventArgs))
            {
                X = double.Parse(changeEventArgs.Value.ToString());
            }
        }

        public void YChange(ChangeEventArgs changeEventArgs)
        {
            if (HasValue(changeEventArgs))
            {
                Y = double.Parse(changeEventArgs.Value.ToString());
            }
        }

        public void VertexXChange(ChangeEventArgs changeEventArgs)
        {
            if (HasValue(changeEventArgs))
            {
                VertexX = double.Parse(changeEventArgs.Value.ToString());
            }
        }

        public void VertexYChange(ChangeEventArgs changeEventArgs)
        {
            if (HasValue(changeEventArgs))
            {
                VertexY = double.Parse(changeEventArgs.Value.ToString());
            }
        }

        public void VertexX1Change(ChangeEventArgs changeEventArgs)
        {
            if (HasValue(changeEventArgs))
            {
                VertexX1 = double.Parse(changeEventArgs.Value.ToString());
            }
        }

        public void VertexY1Change(ChangeEventArgs changeEventArgs)
        {
            if (HasValue(changeEventArgs))
            {
                VertexY1 = double.Parse(changeEventArgs.Value.ToString());
            }
        }

        public void WidthChange(ChangeEventArgs changeEventArgs)
        {
            if (HasValue(changeEventArgs))
            {
                Width = double.Parse(changeEventArgs.Value.ToString());
            }
        }

        public void HeightChange(ChangeEventArgs changeEventArgs)
        {
            if (HasValue(changeEventArgs))
            {
                Height = double.Parse(changeEventArgs.Value.ToString());
            }
        }

        /// <summary>
        /// Stores the 0–100 value as typed. Scaling to 0–1 happens in AddShapeAnnotation.
        /// </summary>
        public void OpacityChange(ChangeEventArgs changeEventArgs)
        {
            if (HasValue(changeEventArgs))
            {
                Opacity = double.Parse(changeEventArgs.Value.ToString());
            }
        }

        /// <summary>
        /// A color input delivers a hex string such as #ff0000, which is stored unchanged.
        /// </summary>
        public void FillColorChange(ChangeEventArgs changeEventArgs)
        {
            if (HasValue(changeEventArgs))
            {
                FillColor = changeEventArgs.Value.ToString();
            }
        }

        public void StrokeColorChange(ChangeEventArgs changeEventArgs)
        {
            if (HasValue(changeEventArgs))
            {
                StrokeColor = changeEventArgs.Value.ToString();
            }
        }

        /// <summary>
        /// int.Parse rejects fractional text such as 2.5 with a FormatException.
        /// </summary>
        public void ThicknessChange(ChangeEventArgs changeEventArgs)
        {
            if (HasValue(changeEventArgs))
            {
                Thickness = int.Parse(changeEventArgs.Value.ToString());
            }
        }

        /// <summary>
        /// After the HasValue check, the change value's text is parsed with bool.Parse, which
        /// accepts only true or false.
        /// </summary>
        public void PrintChange(ChangeEventArgs changeEventArgs)
        {
            if (HasValue(changeEventArgs))
            {
                IsPrint = bool.Parse(changeEventArgs.Value.ToString());
            }
        }

        public void LockChange(ChangeEventArgs changeEventArgs)
        {
            if (HasValue(changeEventArgs))
            {
                IsLock = bool.Parse(changeEventArgs.Value.ToString());
            }
        }

        /// <summary>
        /// Appends the current VertexX/VertexY pair as the next polygon vertex. The listing line is
        /// built before vertexPointCount is incremented, so the first point shows as Vertex[0]. For
        /// input 10 and 20, the line reads Vertex[0].X = 10 Vertex[0].Y = 20. A new VertexPoint is
        /// created each time, so later edits to VertexX don't change stored points.
        /// </summary>
        public void AddVertexPoint()
        {
            VertexPoint vertexPoint = new VertexPoint { X = VertexX, Y = VertexY };
            vertexPointString = vertexPointString + "Vertex[" + vertexPointCount + "].X = " + VertexX + " Vertex[" + vertexPointCount + "].Y = " + VertexY + "\n";
            vertexPointCount++;
            VertexPoints.Add(vertexPoint);
        }

        /// <summary>
        /// Builds one shape annotation from the form fields and adds it on page 0. The bounding box
        /// is always set from X, Y, Width and Height. Vertices depend on the type: Line and Arrow
        /// get two points from the endpoint fields, Polygon gets the collected VertexPoints list,
        /// and Rectangle and Circle get none.
        /// </summary>
        public async void AddShapeAnnotation()
        {
            Bound bound = new Bound { X = X, Y = Y, Width = Width, Height = Height };
            AnnotationType annotationType = Enum.Parse<AnnotationType>(ShapeAnnotation);
            // Opacity is converted from the 0–100 input scale to 0–1, so 40 becomes 0.4. The new
            // annotation allows selection and deletion, regardless of the allowedInteractions
            // field.
            PdfAnnotation annotation = new PdfAnnotation
            {
                Type = annotationType,
                Bound = bound,
                AllowedInteractions = new List<AllowedInteraction> { AllowedInteraction.Select, AllowedInteraction.Delete },
                Opacity = Opacity / 100,
                FillColor = FillColor,
                Thickness = Thickness,
                StrokeColor = StrokeColor,
                IsPrint = IsPrint,
                IsLock = IsLock,
                PageNumber = 0,
                Author = AddAuthor,
                Note = AddComment,
                Review = new Review { State = AddState }
            };
            // Only Line receives line-head styles. This code gives Arrow no LineHeadStart or
            // LineHeadEnd, even though the form shows those selects for it.
            if (annotationType == AnnotationType.Line)
            {
                annotation.LineHeadStart = Enum.Parse<LineHeadStyle>(LineHeadStart);
                annotation.LineHeadEnd = Enum.Parse<LineHeadStyle>(LineHeadEnd);
            }
            if (annotationType == AnnotationType.Line || annotationType == AnnotationType.Arrow)
            {
                annotation.VertexPoints = new List<VertexPoint>
                {
                    new VertexPoint { X = VertexX, Y = VertexY },
                    new VertexPoint { X = VertexX1, Y = VertexY1 }
                };
            }
            // The field's list object itself is assigned, so further AddVertexPoint calls made
            // before a ShapeChange append to this same list.
            if (annotationType == AnnotationType.Polygon)
            {
                annotation.VertexPoints = VertexPoints;
            }
            // When the reply checkbox is on, the reply fields become the annotation's single
            // comment.
            if (IsAddReply)
            {
                Comment reply = new Comment { Author = AddReplyAuthor, State = AddReplyState, Note = AddReplyComment };
                annotation.Comments = new List<Comment> { reply };
            }
            // Blazor's automatic re-render for the click happens when this method reaches its
            // first incomplete await, not after the add finishes.
            await sfPdfViewer2.AddAnnotationAsync(annotation);
        }

        /// <summary>
        /// Applies the side-panel author, comment and status to the annotation whose id
        /// AnnotationSelected last reported. It fetches the full annotation list and looks up that
        /// id. It does nothing when no annotation has that id.
        /// </summary>
        public async void UpdateAnnotationDetails()
        {
            List<PdfAnnotation> annotations = await sfPdfViewer2.GetAnnotationsAsync();
            int index = annotations.FindIndex(item => item.Id == SelectedAnnotationId);
            if (index != -1)
            {
                selectedAnnotation = annotations[index];
                selectedAnnotation.Author = Author;
                selectedAnnotation.Note = Comment;
                // Opacity is set to a fixed 0.2, whatever the form's opacity input says.
                selectedAnnotation.Opacity = 0.2;
                selectedAnnotation.Review.State = State;
                Comment reply = new Comment { State = "Completed", Author = "Who", Note = "ReplyComment1" };
                // Comment edits follow three cases. With two or more comments, the last is
                // removed, the new last one is rewritten and two fixed replies are appended, so 3
                // comments become 2 and then 4. With exactly one comment, nothing is removed and
                // the two replies are appended, giving 3. With a null or empty list, it is
                // replaced by two new comments.
                if (selectedAnnotation.Comments != null && selectedAnnotation.Comments.Count > 0)
                {
                    if (selectedAnnotation.Comments.Count > 1)
                    {
                        selectedAnnotation.Comments.RemoveAt(selectedAnnotation.Comments.Count - 1);
                        Comment lastComment = selectedAnnotation.Comments[selectedAnnotation.Comments.Count - 1];
                        lastComment.Author = "Edited";
                        lastComment.Note = "PrivevikEdited";
                        lastComment.ModifiedDate = "9/29/2023, 10:52:23 PM";
                        lastComment.State = "Cancelled";
                    }
                    selectedAnnotation.Comments.Add(reply);
                    reply = new Comment
                    {
                        Author = "ZenleDor",
                        Review = new Review { State = "Accepted" },
                        Note = "ReplyComment2"
                    };
                    selectedAnnotation.Comments.Add(reply);
                }
                else
                {
                    selectedAnnotation.Comments = new List<Comment> { reply, new Comment { Note = "ReplyComment2" } };
                }
                // The object fetched from GetAnnotationsAsync is changed in place and passed back
                // for editing.
                await sfPdfViewer2.EditAnnotationAsync(selectedAnnotation);
            }
        }

        /// <summary>
        /// Records the id of the annotation the user selects in the viewer. UpdateAnnotationDetails
        /// uses it to find its target.
        /// </summary>
        public void AnnotationSelectedEvent(AnnotationSelectEventArgs annotationSelectEventArgs)
        {
            SelectedAnnotationId = annotationSelectEventArgs.AnnotationId;
        }

        public void PropertiesChanged(AnnotationPropertiesChangeEventArgs annotationPropertiesChangeEventArgs)
        {
        }

        public void AddAnnotationEvent(AnnotationAddEventArgs annotationAddEventArgs)
        {
        }

        /// <summary>
        /// Edits the first annotation returned by the viewer with fixed values and passes it back.
        /// With no annotations it does nothing.
        /// </summary>
        public async void UpdateAnnotation()
        {
            List<PdfAnnotation> annotations = await sfPdfViewer2.GetAnnotationsAsync();
            if (annotations != null && annotations.Count >= 1)
            {
                // Targets index 0 of the returned list, not the selected annotation.
                PdfAnnotation annotation = annotations[0];
                annotation.Color = "#0000FF";
                annotation.Opacity = 0.2;
                annotation.IsPrint = true;
                annotation.Author = "LanviDex";
                annotation.IsLock = false;
                annotation.TextMarkupContent = "ghfghf";
                annotation.Note = "Check";
                annotation.Review.State = "Completed";
                await sfPdfViewer2.EditAnnotationAsync(annotation);
            }
        }

        /// <summary>
        /// Adds only the four-rectangle highlight built by CreateMultiLineHighlight.
        /// </summary>
        public async void AddTextMarkupCheck()
        {
            pdfAnnotation = CreateMultiLineHighlight();
            await sfPdfViewer2.AddAnnotationAsync(pdfAnnotation);
        }

        /// <summary>
        /// Adds three text-markup annotations on page 0: a highlight, an underline and a
        /// strikethrough. A single PdfAnnotation instance is built once, then changed and submitted
        /// again, and each add is awaited before the next change. Properties not reassigned between
        /// adds carry into later ones. For example, UniqueKey is set once and stays on the object
        /// for all three adds.
        /// </summary>
        public async void AddTextMarkup()
        {
            pdfAnnotation = new PdfAnnotation
            {
                Type = AnnotationType.Highlight,
                TextMarkupContent = "hello",
                Opacity = 1,
                PageNumber = 0,
                Note = "check",
                ModifiedDate = "9/29/2023, 10:52:23 PM",
                Review = new Review { State = "Cancelled" },
                Comments = new List<Comment>
                {
                    new Comment { Note = "Hi", State = "Completed" },
                    new Comment
                    {
                        Note = "Hi2",
                        Author = "MySelf2",
                        ModifiedDate = "9/30/2023, 10:52:23 PM",
                        State = null,
                        Review = new Review { State = "Completed" }
                    }
                },
                Bounds = new List<Bound>
                {
                    CreateBound(98.0625, 610.7124938964844, 149.62371826171875, 624.3125, 348.6357421875, 13.600006103515625)
                },
                IsPrint = false,
                UniqueKey = "121313"
            };
            await sfPdfViewer2.AddAnnotationAsync(pdfAnnotation);

            // From here the same object is turned into the underline. Fields not assigned below,
            // such as UniqueKey, keep their values from the highlight.
            pdfAnnotation.Type = AnnotationType.Underline;
            pdfAnnotation.TextMarkupContent = "Underline text while loading a document in the PDF Viewer.";
            pdfAnnotation.Opacity = 1;
            pdfAnnotation.PageNumber = 0;
            pdfAnnotation.Note = "check";
            pdfAnnotation.Author = "Privevik";
            pdfAnnotation.ModifiedDate = "9/29/2023, 10:52:23 PM";
            pdfAnnotation.Review = new Review { State = "Completed", StateModel = "Review" };
            pdfAnnotation.Comments = CreateReviewComments();
            pdfAnnotation.Bounds = new List<Bound>
            {
                CreateBound(98.04998779296875, 723.5125122070312, 155.13818359375, 737.1125183105469, 354.23724365234375, 13.600006103515625)
            };
            pdfAnnotation.IsPrint = true;
            await sfPdfViewer2.AddAnnotationAsync(pdfAnnotation);

            // IsPrint is not set in this step, so the strikethrough keeps the true set for the
            // underline. IsLock is set only in this third step.
            pdfAnnotation.Type = AnnotationType.Strikethrough;
            pdfAnnotation.TextMarkupContent = "hello";
            pdfAnnotation.Opacity = 1;
            pdfAnnotation.PageNumber = 0;
            pdfAnnotation.Note = "check";
            pdfAnnotation.Author = "Privevik";
            pdfAnnotation.ModifiedDate = "9/29/2023, 10:52:23 PM";
            pdfAnnotation.Review = new Review { State = "Completed", StateModel = "Review" };
            pdfAnnotation.Comments = CreateReviewComments();
            pdfAnnotation.Bounds = new List<Bound>
            {
                CreateBound(97.3375244140625, 836.3625183105469, 177.72491455078125, 849.9624938964844, 374.10400390625, 13.5999755859375)
            };
            pdfAnnotation.IsLock = true;
            await sfPdfViewer2.AddAnnotationAsync(pdfAnnotation);
        }

        /// <summary>
        /// Adds two annotations: the highlight from CreateMultiLineHighlight and an underline whose
        /// Bounds list has four rectangles. Unlike AddTextMarkup, each add uses a newly built
        /// object.
        /// </summary>
        public async void AddMultiLineTextMarkup()
        {
            pdfAnnotation = CreateMultiLineHighlight();
            await sfPdfViewer2.AddAnnotationAsync(pdfAnnotation);

            pdfAnnotation = new PdfAnnotation
            {
                Type = AnnotationType.Underline,
                TextMarkupContent = "Multiple Text Selection",
                Opacity = 0.5,
                PageNumber = 0,
                Note = "check",
                ModifiedDate = "9/29/2023, 10:52:23 PM",
                Review = new Review { State = "Completed" },
                Comments = new List<Comment>
                {
                    new Comment { Note = "Hi", State = "Completed" },
                    new Comment { Note = "Hi2", Author = "MySelf2", State = "Rejected" }
                },
                Bounds = new List<Bound>
                {
                    CreateBound(96.92498779296875, 376.38751220703125, 120.2838134765625, 389.9875183105469, 519.6549072265625, 13.600006103515625),
                    CreateBound(97.92498779296875, 395.75, 204.57000732421875, 409.3500061035156, 613.2998657226562, 13.600006103515625),
                    CreateBound(97.51251220703125, 415.1125183105469, 157.46759033203125, 428.7124938964844, 595.3682861328125, 13.5999755859375),
                    CreateBound(97.92498779296875, 434.4750061035156, 149.19549560546875, 445.6750183105469, 110.08599853515625, 11.20001220703125)
                },
                IsPrint = false,
                IsLock = true
            };
            await sfPdfViewer2.AddAnnotationAsync(pdfAnnotation);
        }

        /// <summary>
        /// Stores the first annotation the viewer returns in getpdfAnnotation. With none, the
        /// previously stored object stays. This must run before AddGetedAnnotation for that call to
        /// submit an annotation read from the viewer.
        /// </summary>
        public async void GetAnnotation()
        {
            List<PdfAnnotation> annotations = await sfPdfViewer2.GetAnnotationsAsync();
            if (annotations != null && annotations.Count >= 1)
            {
                getpdfAnnotation = annotations[0];
            }
        }

        /// <summary>
        /// Submits the stored object as-is, with the Id and other fields it had when read from the
        /// viewer.
        /// </summary>
        public async void AddGetedAnnotation()
        {
            await sfPdfViewer2.AddAnnotationAsync(getpdfAnnotation);
        }

        /// <summary>
        /// Builds a new four-rectangle highlight on each call, so a caller can change the result
        /// without affecting other callers.
        /// </summary>
        private static PdfAnnotation CreateMultiLineHighlight()
        {
            return new PdfAnnotation
            {
                Type = AnnotationType.Highlight,
                Color = "#ffff00",
                TextMarkupContent = "Multiple Text Selection",
                Opacity = 0.5,
                PageNumber = 0,
                Note = "check",
                ModifiedDate = "9/29/2023, 10:52:23 PM",
                Review = new Review { State = "Completed" },
                Comments = new List<Comment>
                {
                    new Comment { Note = "Hi", State = "Completed" },
                    new Comment { Note = "Hi2", Author = "MySelf2", State = "Rejected" }
                },
                Bounds = new List<Bound>
                {
                    CreateBound(96.92498779296875, 179.55001831054688, 118.3585205078125, 193.14999389648438, 624.6935424804688, 13.5999755859375),
                    CreateBound(97.92498779296875, 198.97500610351562, 147.69122314453125, 212.57501220703125, 609.7308959960938, 13.600006103515625),
                    CreateBound(97.0625, 218.27499389648438, 119.98333740234375, 231.875, 597.33984375, 13.600006103515625),
                    CreateBound(97.92498779296875, 237.47500610351562, 147.712158203125, 251.07501220703125, 340.49298095703125, 13.600006103515625)
                }
            };
        }

        /// <summary>
        /// Returns a new two-comment list on each call, so the underline and the strikethrough in
        /// AddTextMarkup each get their own list rather than sharing one.
        /// </summary>
        private static List<Comment> CreateReviewComments()
        {
            return new List<Comment>
            {
                new Comment { Note = "Hi", Author = "MySelf", State = "Completed" },
                new Comment { Note = "Hi2", Author = "MySelf2", State = "Rejected" }
            };
        }

        /// <summary>
        /// Fills both the edge form and the origin form of a Bound. X and Y copy left and top,
        /// while Width and Height are stored as given rather than computed from right minus left or
        /// bottom minus top.
        /// </summary>
        private static Bound CreateBound(double left, double top, double right, double bottom, double width, double height)
        {
            return new Bound
            {
                Bottom = bottom,
                Height = height,
                Left = left,
                Right = right,
                Top = top,
                Width = width,
                X = left,
                Y = top
            };
        }
    }
}
