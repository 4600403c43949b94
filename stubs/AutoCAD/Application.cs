// Stand-in for the CAD host's .NET API (Autodesk.AutoCAD.Runtime, .ApplicationServices, .EditorInput):
// documents on in-memory drawings, the command line and selection. It is not the host.
using System;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.Runtime
{
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
        public string GlobalName { get; private set; }
    }

    public class Exception : System.Exception
    {
        public Exception(string message) : base(message) { }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class CommandEventArgs : EventArgs
    {
        internal CommandEventArgs(string globalCommandName) { GlobalCommandName = globalCommandName; }
        public string GlobalCommandName { get; private set; }
    }
    public delegate void CommandEventHandler(object sender, CommandEventArgs e);

    public class DocumentCollectionEventArgs : EventArgs { }
    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public class DocumentCollection
    {
        private Document m_activeDoc;

        public event DocumentCollectionEventHandler DocumentActivated;

        public Document MdiActiveDocument
        {
            get { return m_activeDoc; }
            set
            {
                m_activeDoc = value;
                if (null != DocumentActivated)
                {
                    DocumentActivated(this, new DocumentCollectionEventArgs());
                }
            }
        }

        /// <summary>
        /// The host's part: opens a document on a drawing and makes it the active one.
        /// </summary>
        public Document Open(Database database)
        {
            Document doc = new Document(database);
            MdiActiveDocument = doc;
            return doc;
        }
    }

    public class Document
    {
        internal Document(Database database)
        {
            Database = database;
            Editor = new Editor(database);
        }
        public Database Database { get; private set; }
        public Editor Editor { get; private set; }

        public event CommandEventHandler CommandEnded;

        /// <summary>
        /// Runs the [CommandMethod] of the loaded assemblies whose name the string gives, then raises
        /// CommandEnded. An unknown name, or an exception in the command, ends it without that event.
        /// </summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            // This stub runs the command at once, before returning, and ignores activate,
            // wrapUpInactiveDoc and echoCommand, whereas the host queues the string and runs it
            // later, when its command line is free. The Trim also lets a bare name run, while the
            // host needs a closing space or newline.
            string sName = command.Trim();
            string sApi = typeof(Document).Assembly.GetName().Name;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetReferencedAssemblies().Any(n => n.Name == sApi)))
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (MethodInfo method in types.Where(t => null != t).SelectMany(t => t.GetMethods()))
                {
                    CommandMethodAttribute attribute = (CommandMethodAttribute)Attribute.GetCustomAttribute(method, typeof(CommandMethodAttribute));
                    if (null != attribute && string.Equals(attribute.GlobalName, sName, StringComparison.OrdinalIgnoreCase))
                    {
                        try
                        {
                            method.Invoke(method.IsStatic ? null : Activator.CreateInstance(method.DeclaringType), null);
                        }
                        catch (TargetInvocationException e)
                        {
                            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                        }
                        if (null != CommandEnded)
                        {
                            CommandEnded(this, new CommandEventArgs(attribute.GlobalName.ToUpper()));
                        }
                        return;
                    }
                }
            }
            // In this stub, unknown names and exceptions from the command reach the caller. The
            // host's call only queues the string, and the host reports such failures on its
            // command line instead.
            throw new Runtime.Exception("Unknown command \"" + sName.ToUpper() + "\".");
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        private static readonly DocumentCollection m_docManager = new DocumentCollection();
        public static DocumentCollection DocumentManager { get { return m_docManager; } }
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus { Error = -5001, OK = 5100 }

    public class SelectionFilter
    {
        private readonly TypedValue[] m_values;

        public SelectionFilter(TypedValue[] value) { m_values = value; }

        // Only the layer name is filtered on; a value of any other code matches nothing.
        internal bool Matches(Entity ent)
        {
            return m_values.All(tv => tv.TypeCode == (int)DxfCode.LayerName && string.Equals(ent.Layer, tv.Value as string, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class SelectionSet
    {
        private readonly ObjectId[] m_ids;

        internal SelectionSet(ObjectId[] ids) { m_ids = ids; }
        public ObjectId[] GetObjectIds() { return m_ids; }
    }

    public class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value) { Status = status; Value = value; }
        public PromptStatus Status { get; private set; }
        public SelectionSet Value { get; private set; }
    }

    public class Editor
    {
        private readonly Database m_db;

        internal Editor(Database database) { m_db = database; }

        /// <summary>
        /// The ids of the drawing's entities that pass the filter; Error when there are none.
        /// </summary>
        public PromptSelectionResult SelectAll(SelectionFilter filter)
        {
            ObjectIdCollection ids = m_db.GetIds(obj => obj is Entity && filter.Matches((Entity)obj));
            if (0 == ids.Count)
            {
                return new PromptSelectionResult(PromptStatus.Error, null);
            }
            return new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids.ToArray()));
        }
    }
}
