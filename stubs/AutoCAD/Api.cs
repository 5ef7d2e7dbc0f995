// Stand-in for the CAD host's .NET API, written from the calls that the plug-in in DrareLix.exe
// makes: the command attribute, the extension entry point, the editor's string prompt (answered
// from the console) and a palette set (a window holding its control).
using System;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.Runtime
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName)
        {
            GlobalName = globalName;
        }

        public string GlobalName { get; private set; }
    }

    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus
    {
        None,
        OK,
        Cancel
    }

    public class PromptStringOptions
    {
        public PromptStringOptions(string message)
        {
            Message = message;
        }

        public string Message { get; set; }

        public string DefaultValue { get; set; }

        public bool UseDefaultValue { get; set; }
    }

    public class PromptResult
    {
        public PromptResult(PromptStatus status, string stringResult)
        {
            Status = status;
            StringResult = stringResult;
        }

        public PromptStatus Status { get; private set; }

        public string StringResult { get; private set; }
    }

    public class Editor
    {
        /// <summary>
        /// Shows the prompt's message and reads the next line typed. An empty line takes the
        /// default when UseDefaultValue is set; the end of input cancels.
        /// </summary>
        public PromptResult GetString(PromptStringOptions options)
        {
            Console.Write(options.Message.TrimStart('\n') + " ");
            string line = Console.ReadLine();
            if (line == null)
            {
                return new PromptResult(PromptStatus.Cancel, null);
            }
            if (line.Length == 0 && options.UseDefaultValue)
            {
                line = options.DefaultValue ?? string.Empty;
            }
            return new PromptResult(PromptStatus.OK, line);
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class Document
    {
        readonly Autodesk.AutoCAD.EditorInput.Editor editor = new Autodesk.AutoCAD.EditorInput.Editor();

        public Autodesk.AutoCAD.EditorInput.Editor Editor { get { return editor; } }
    }

    public class DocumentCollection
    {
        readonly Document document = new Document();

        public Document MdiActiveDocument { get { return document; } }
    }

    public static class Application
    {
        static readonly DocumentCollection documents = new DocumentCollection();

        public static DocumentCollection DocumentManager { get { return documents; } }
    }
}

namespace Autodesk.AutoCAD.Windows
{
    /// <summary>
    /// A window that holds the added control; closing it hides it, so it can be shown again.
    /// </summary>
    public class PaletteSet
    {
        readonly Form window = new Form();

        public PaletteSet(string name, Guid id)
        {
            window.Text = name;
            window.Size = new System.Drawing.Size(800, 400);
            window.FormClosing += (sender, e) =>
            {
                if (e.CloseReason == CloseReason.UserClosing)
                {
                    e.Cancel = true;
                    window.Hide();
                }
            };
        }

        public void Add(string name, Control control)
        {
            control.Dock = DockStyle.Fill;
            window.Controls.Add(control);
        }

        public bool Visible
        {
            get { return window.Visible; }
            set { window.Visible = value; }
        }

        public bool KeepFocus { get; set; }

        public void Focus()
        {
            window.Activate();
        }
    }
}
