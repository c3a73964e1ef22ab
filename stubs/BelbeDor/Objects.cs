// Stand-in for the closed core library (BelbeDor): content objects (topics, books, files,
// hyperlinks, styles, publishing profiles), their relations, versions and history.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using BelbeDor.StructuredAuthoring;

namespace BelbeDor
{
    public class ObjectNotExist : Exception
    {
        public ObjectNotExist(int objectId)
            : base(string.Format("Object {0} does not exist.", objectId))
        {
            ObjectID = objectId;
        }

        public int ObjectID { get; private set; }
    }

    /// <summary>
    /// Type codes and their indexes (Book 1 ... PublishProfile 14).
    /// </summary>
    public static class ObjectTypes
    {
        private static readonly string[] Codes =
        {
            string.Empty, "BOOK", "TOPIC", "FILE", "TOC", "TOF", "TITLEPAGE", "GLOSSARY", "INDEX", "MEDIA",
            "INDEXENTRY", "HYPERLINK", "MACRO", "STYLE", "PUBLISHPROFILE"
        };

        public static int ObjectTypeIndexFromType(string objectType)
        {
            int index = Array.IndexOf(Codes, objectType);
            return index < 0 ? 0 : index;
        }

        public static string ObjectTypeFromIndex(int index)
        {
            return index > 0 && index < Codes.Length ? Codes[index] : string.Empty;
        }
    }

    public class BaseObject : StoredItem
    {
        internal const string ObjectTable = "Object";
        internal const string ChildrenField = "Children";

        private bool _isNew;
        private VariableAssignments _variableAssignments;

        public BaseObject(Library library, int objectId)
            : base(library)
        {
            LoadObject(objectId);
        }

        internal BaseObject(Library library, string objectType)
            : base(library)
        {
            _isNew = true;
            ObjectType = objectType;
            Description = string.Empty;
            Status = 1;
            Version = 1;
        }

        internal static BaseObject Create(Library library, string objectType)
        {
            switch (objectType)
            {
                case "TOPIC": return new Topic(library);
                case "BOOK": return new Book(library);
                case "FILE": return new File(library);
                case "HYPERLINK": return new HyperLink(library);
                case "PUBLISHPROFILE": return new PublishProfile(library);
                case "STYLE": return new Style(library);
                default: return new BaseObject(library, objectType);
            }
        }

        internal override string TableName { get { return ObjectTable; } }

        internal override int Id { get { return ObjectID; } set { ObjectID = value; } }

        public int ObjectID { get; set; }
        public string ObjectType { get; set; }
        public string Description { get; set; }
        public int FolderID { get; set; }
        public int StateID { get; set; }
        public string ObjtGUID { get; set; }
        public byte IsTemplate { get; set; }
        public int BasedOn { get; set; }
        public int Version { get; set; }
        public int Status { get; set; }
        public int VariantParentID { get; set; }
        public int ObjectKey { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime Modified { get; set; }
        public int ModifiedID { get; set; }
        public bool HasStructureMyself { get; set; }

        public string BasedOnText
        {
            get
            {
                Row template = BasedOn > 0 ? Store.Get(ObjectTable, BasedOn) : null;
                return template == null ? string.Empty : template["Description"];
            }
        }

        public bool VariantHasChildren
        {
            get { return Store.Rows(ObjectTable).Any(r => r.Get<int>("VariantParentID") == ObjectID); }
        }

        public VariableAssignments VariableAssignments
        {
            get
            {
                if (_variableAssignments == null)
                {
                    _variableAssignments = new VariableAssignments(Library) { ObjectID = ObjectID };
                    _variableAssignments.Load();
                }
                return _variableAssignments;
            }
            set
            {
                _variableAssignments = value;
                // On a stored object the assignments are stored at once.
                if (!_isNew && value != null)
                {
                    value.ObjectID = ObjectID;
                    value.Commit();
                }
            }
        }

        internal void LoadObject(int objectId)
        {
            Row row = Store.Get(ObjectTable, objectId);
            if (row == null || !IsOfType(row["ObjectType"]))
            {
                throw new ObjectNotExist(objectId);
            }
            LoadRow(objectId);
            _isNew = false;
        }

        protected virtual bool IsOfType(string objectType)
        {
            return true;
        }

        /// <summary>
        /// Saves the object and a history entry. A new object gets an id, key and GUID and stays
        /// locked by the current session.
        /// </summary>
        public virtual int Commit()
        {
            if (_isNew)
            {
                if (ObjectID == 0 || Store.Get(ObjectTable, ObjectID) != null)
                {
                    ObjectID = Store.NewId();
                }
                if (ObjectKey == 0)
                {
                    ObjectKey = ObjectID;
                }
                if (string.IsNullOrEmpty(ObjtGUID))
                {
                    ObjtGUID = Guid.NewGuid().ToString("N");
                }
            }
            Modified = DateTime.UtcNow;
            ModifiedBy = Library.UserName;
            Row row = SaveRow();

            var history = new Row(History.HistoryTable, 0);
            history.Set("ObjectID", ObjectID);
            history.Set("Modified", Modified);
            history.Set("ModifiedBy", ModifiedBy);
            history.Set("ModifiedType", 1);
            history.Set("ObjectXMLStatus", 1);
            history["ObjectXML"] = History.ToXml(row);
            Store.Put(history);
            ModifiedID = history.Id;
            row.Set("ModifiedID", ModifiedID);
            Store.Put(row);

            if (_variableAssignments != null)
            {
                _variableAssignments.ObjectID = ObjectID;
                _variableAssignments.Commit();
            }
            if (_isNew)
            {
                Library.Locking.Lock(ObjectID);
                _isNew = false;
            }
            return ObjectID;
        }

        internal override void OnSaving(Row row)
        {
            row.Set("ModifiedByID", Library.CurrentUser == null ? 0 : Library.CurrentUser.UserID);
        }

        /// <summary>
        /// Takes the template's content and settings, keeping this object's identity, folder,
        /// release state and description. A stored object is stored again.
        /// </summary>
        public void ApplyTemplate(int templateId)
        {
            Row template = templateId > 0 ? Store.Get(ObjectTable, templateId) : null;
            if (template != null)
            {
                var keep = new[] { "ObjectID", "ObjectType", "Description", "FolderID", "StateID", "ObjtGUID", "IsTemplate", "ObjectKey", "Version", "Status", "VariantParentID", "ModifiedBy", "Modified", "ModifiedID", "BasedOn", "ModifiedByID" };
                var copy = new Row(ObjectTable, 0);
                foreach (var field in template.Fields.Where(f => !keep.Contains(f.Key)))
                {
                    copy.Fields[field.Key] = field.Value;
                }
                copy.ReadInto(this);
                OnLoaded(copy);
            }
            BasedOn = templateId;
            if (!_isNew)
            {
                Commit();
            }
        }

        /// <summary>
        /// Copies every setting and the content into the target, but not its identity.
        /// </summary>
        public void CopyTo(ref BaseObject target)
        {
            var row = new Row(ObjectTable, 0);
            row.WriteFrom(this);
            OnSaving(row);
            foreach (string identity in new[] { "ObjectID", "ObjtGUID", "ObjectKey", "ModifiedID" })
            {
                row[identity] = null;
            }
            row.ReadInto(target);
            target.OnLoaded(row);
        }

        public void UnlockObject()
        {
            bool breakRelationLocks = false;
            Library.Locking.UnlockObject(ObjectID, ref breakRelationLocks);
        }

        /// <summary>
        /// Saves a copy as the next version of the object (same key, not active).
        /// </summary>
        public BaseObject NewVersion()
        {
            BaseObject version = Create(Library, ObjectType);
            BaseObject target = version;
            CopyTo(ref target);
            version.ObjectKey = ObjectKey;
            version.Version = Store.Rows(ObjectTable).Where(r => r.Get<int>("ObjectKey") == ObjectKey).Max(r => r.Get<int>("Version")) + 1;
            version.Status = 0;
            version.Commit();
            return version;
        }

        /// <summary>
        /// Makes this version the active one of its key.
        /// </summary>
        public void MakeActive()
        {
            foreach (Row row in Store.Rows(ObjectTable).Where(r => r.Get<int>("ObjectKey") == ObjectKey && r.Id != ObjectID))
            {
                row.Set("Status", 0);
                Store.Put(row);
            }
            Status = 1;
            Commit();
        }

        public ObjectStructureValidity ValidateStructure()
        {
            return StructureFunctions.Validate(Library, BasedOn, ChildIds());
        }

        internal virtual IEnumerable<int> ChildIds()
        {
            return Enumerable.Empty<int>();
        }

        /// <summary>
        /// The ids of the objects that use the object: books holding it, topics embedding or
        /// linking it, hyperlinks targeting it.
        /// </summary>
        internal static IEnumerable<int> Parents(Library library, int objectId)
        {
            return library.Store.Rows(ObjectTable).Where(r => Children(r).Contains(objectId)).Select(r => r.Id);
        }

        internal static List<int> Children(Row row)
        {
            var ids = new List<int>(row.Get<List<int>>(ChildrenField) ?? new List<int>());
            ids.AddRange(row.Get<List<int>>("Targets") ?? new List<int>());
            string text = row["Text"];
            if (text != null)
            {
                foreach (Match match in Regex.Matches(text, "<(?:tref|href) id=\"(\\d+)\""))
                {
                    ids.Add(int.Parse(match.Groups[1].Value));
                }
            }
            return ids.Distinct().ToList();
        }
    }

    public class Topic : BaseObject
    {
        public Topic(Library library)
            : base(library, "TOPIC")
        {
        }

        public Topic(Library library, int objectId)
            : base(library, objectId)
        {
        }

        protected override bool IsOfType(string objectType) { return objectType == "TOPIC"; }

        public byte IncludeInDocument { get; set; }
        public byte IncludeInHelp { get; set; }
        public byte IncludeInHTML { get; set; }
        public string Heading { get; set; }
        public int HeadingStyle { get; set; }
        public string SuperHeading { get; set; }
        public int AutoNumber { get; set; }
        public int BreakType { get; set; }
        public int DocMedia { get; set; }
        public string HelpHeading { get; set; }
        public int HelpHeadingStyle { get; set; }
        public byte NonScrolling { get; set; }
        public int TopicMacroID { get; set; }
        public byte IncludeInSequence { get; set; }
        public byte NewSequence { get; set; }
        public int JumpWindow { get; set; }
        public short JumpType { get; set; }
        public int JumpMacroID { get; set; }
        public string HTMLHeading { get; set; }
        public string HTMLFileName { get; set; }
        public int HTMLMedia { get; set; }
        public byte HTMLNewPage { get; set; }
        public string HTMLTitle { get; set; }

        /// <summary>
        /// The topic's text; set to change it, saved by Commit.
        /// </summary>
        public TextBlocks TextBlocks { get; set; }

        internal override void OnLoaded(Row row)
        {
            TextBlocks = new TextBlocks(row["Text"]);
        }

        internal override void OnSaving(Row row)
        {
            base.OnSaving(row);
            if (TextBlocks != null)
            {
                row["Text"] = TextBlocks.Xml;
            }
        }

        internal override IEnumerable<int> ChildIds()
        {
            var row = new Row(ObjectTable, 0);
            OnSaving(row);
            return Children(row);
        }
    }

    /// <summary>
    /// A topic's text as XML: &lt;topic&gt; holding &lt;p id=".."&gt; paragraphs.
    /// </summary>
    public class TextBlocks
    {
        internal TextBlocks(string xml)
        {
            Xml = string.IsNullOrEmpty(xml) ? "<topic />" : xml;
        }

        internal string Xml { get; private set; }
    }

    public class Book : BaseObject
    {
        private TreeNodes _contentsNodes;

        public Book(Library library)
            : base(library, "BOOK")
        {
            WebAdditionalFiles = new AdditionalFiles();
        }

        public Book(Library library, int objectId)
            : base(library, objectId)
        {
        }

        protected override bool IsOfType(string objectType) { return objectType == "BOOK"; }

        public byte IncludeInDocument { get; set; }
        public byte IncludeInHelp { get; set; }
        public byte IncludeInHTML { get; set; }
        public string Title { get; set; }
        public string SuperTitle { get; set; }
        public string SubTitle { get; set; }
        public string PrintVersion { get; set; }
        public string ByLine { get; set; }
        public string WordTemplate { get; set; }
        public string HelpTitle { get; set; }
        public int HelpMacroID { get; set; }
        public int HelpCompression { get; set; }
        public string HelpFileName { get; set; }
        public string HelpCopyright { get; set; }
        public string HelpCitation { get; set; }
        public string AltPrefix { get; set; }
        public int HelpTopicOffset { get; set; }
        public string IncludeFile { get; set; }
        public string HTMLTitle { get; set; }
        public string HTMLSuperTitle { get; set; }
        public string HTMLVersion { get; set; }
        public string HTMLByLine { get; set; }
        public string HTMLBaseURL { get; set; }
        public short HTMLBaseFontSize { get; set; }
        public string HTMLFrameTemplate { get; set; }

        public AdditionalFiles WebAdditionalFiles { get; private set; }

        public TreeNodes ContentsNodes
        {
            get
            {
                if (_contentsNodes == null)
                {
                    _contentsNodes = new TreeNodes(Library);
                }
                _contentsNodes.ObjectID = ObjectID;
                return _contentsNodes;
            }
        }

        /// <summary>
        /// Saves the contents alone.
        /// </summary>
        public void SaveContentsNodes()
        {
            Row row = Store.Get(ObjectTable, ObjectID);
            if (row != null)
            {
                WriteContents(row);
                Store.Put(row);
            }
        }

        internal override void OnLoaded(Row row)
        {
            WebAdditionalFiles = AdditionalFiles.FromText(row["AdditionalFiles"]);
            _contentsNodes = TreeNodes.FromXml(Library, row["Contents"]);
        }

        internal override void OnSaving(Row row)
        {
            base.OnSaving(row);
            row["AdditionalFiles"] = WebAdditionalFiles.ToText();
            WriteContents(row);
        }

        private void WriteContents(Row row)
        {
            row["Contents"] = ContentsNodes.ToXml();
            row.Set(ChildrenField, ContentsNodes.AllObjectIds().Distinct().ToList());
        }

        internal override IEnumerable<int> ChildIds()
        {
            return ContentsNodes.AllObjectIds();
        }
    }

    public class AdditionalFile
    {
        public AdditionalFile(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }
    }

    public class AdditionalFiles : List<AdditionalFile>
    {
        internal string ToText()
        {
            return string.Join("\n", this.Select(f => f.FileName));
        }

        internal static AdditionalFiles FromText(string text)
        {
            var files = new AdditionalFiles();
            if (!string.IsNullOrEmpty(text))
            {
                files.AddRange(text.Split('\n').Select(name => new AdditionalFile(name)));
            }
            return files;
        }
    }

    public class TreeNode
    {
        public TreeNode(Library library)
        {
            ChildNodes = new TreeNodes(library);
        }

        public int ObjectID { get; set; }

        public int Sequence { get; set; }

        public TreeNodes ChildNodes { get; private set; }
    }

    /// <summary>
    /// A book's contents: nodes in sequence order, each with its own child nodes.
    /// </summary>
    public class TreeNodes : IEnumerable<TreeNode>
    {
        private readonly Library _library;
        private readonly List<TreeNode> _nodes = new List<TreeNode>();

        public TreeNodes(Library library)
        {
            _library = library;
        }

        public int ObjectID { get; set; }

        public int Count { get { return _nodes.Count; } }

        public void Clear()
        {
            _nodes.Clear();
        }

        /// <summary>
        /// Adds a copy of the node (and its children) at the position; the position is moved to
        /// the end when it is past it.
        /// </summary>
        public void Add(TreeNode node, ref int index)
        {
            var copy = new TreeNode(_library) { ObjectID = node.ObjectID };
            int childIndex = 0;
            foreach (TreeNode child in node.ChildNodes)
            {
                copy.ChildNodes.Add(child, ref childIndex);
                childIndex++;
            }
            if (index < 0 || index > _nodes.Count)
            {
                index = _nodes.Count;
            }
            _nodes.Insert(index, copy);
            for (int i = 0; i < _nodes.Count; i++)
            {
                _nodes[i].Sequence = i + 1;
            }
        }

        public IEnumerator<TreeNode> GetEnumerator()
        {
            return _nodes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal IEnumerable<int> AllObjectIds()
        {
            foreach (TreeNode node in _nodes)
            {
                yield return node.ObjectID;
                foreach (int id in node.ChildNodes.AllObjectIds())
                {
                    yield return id;
                }
            }
        }

        internal string ToXml()
        {
            var doc = new XmlDocument();
            doc.AppendChild(doc.CreateElement("Contents"));
            Write(doc.DocumentElement);
            return doc.OuterXml;
        }

        private void Write(XmlElement parent)
        {
            foreach (TreeNode node in _nodes)
            {
                XmlElement element = parent.OwnerDocument.CreateElement("Node");
                element.SetAttribute("ObjectID", node.ObjectID.ToString());
                parent.AppendChild(element);
                node.ChildNodes.Write(element);
            }
        }

        internal static TreeNodes FromXml(Library library, string xml)
        {
            var nodes = new TreeNodes(library);
            if (!string.IsNullOrEmpty(xml))
            {
                var doc = new XmlDocument();
                doc.LoadXml(xml);
                nodes.Read(doc.DocumentElement);
            }
            return nodes;
        }

        private void Read(XmlElement parent)
        {
            foreach (XmlElement element in parent.SelectNodes("Node"))
            {
                var node = new TreeNode(_library) { ObjectID = int.Parse(element.GetAttribute("ObjectID")), Sequence = _nodes.Count + 1 };
                node.ChildNodes.Read(element);
                _nodes.Add(node);
            }
        }
    }

    public class File : BaseObject
    {
        public File(Library library)
            : base(library, "FILE")
        {
            WebAdditionalFiles = new AdditionalFiles();
            EmbeddedPicture = new byte[0];
            HTMLAlignment = "Bottom";
        }

        public File(Library library, int objectId)
            : base(library, objectId)
        {
        }

        protected override bool IsOfType(string objectType) { return objectType == "FILE"; }

        public byte IncludeInDocument { get; set; }
        public byte IncludeInHelp { get; set; }
        public byte IncludeInHTML { get; set; }
        public int HLink { get; set; }
        public int PrintFileType { get; set; }
        public string DocFolder { get; set; }
        public string Filename { get; set; }
        public int DocOutputFormat { get; set; }
        public int Style { get; set; }
        public short SizingMethod { get; set; }
        public float ScaleWidth { get; set; }
        public float ScaleHeight { get; set; }
        public float SizeWidth { get; set; }
        public float SizeHeight { get; set; }
        public string Caption { get; set; }
        public int CaptionPosition { get; set; }
        public int Label { get; set; }
        public int TopBorder { get; set; }
        public int BottomBorder { get; set; }
        public int LeftBorder { get; set; }
        public int RightBorder { get; set; }
        public int HelpFileType { get; set; }
        public string HelpFolder { get; set; }
        public string HelpFileName { get; set; }
        public int HelpOutputFormat { get; set; }
        public int HelpStyle { get; set; }
        public short HelpSizingMethod { get; set; }
        public float HelpScaleWidth { get; set; }
        public float HelpScaleHeight { get; set; }
        public float HelpSizeWidth { get; set; }
        public float HelpSizeHeight { get; set; }
        public short HelpBmpAlign { get; set; }
        public byte HelpTransparent { get; set; }
        public byte HelpShowPlaybar { get; set; }
        public byte HelpShowMenuButton { get; set; }
        public byte HelpAutoRepeat { get; set; }
        public byte HelpAutoPlay { get; set; }
        public int HTMLFileType { get; set; }
        public string HTMLFolder { get; set; }
        public string HTMLFileName { get; set; }
        public int HTMLOutputFormat { get; set; }
        public string HTMLAltText { get; set; }
        public string HTMLSizeWidth { get; set; }
        public string HTMLSizeHeight { get; set; }
        public string HTMLHSpace { get; set; }
        public string HTMLVSpace { get; set; }
        public string HTMLAlignment { get; set; }
        public string HTMLBorder { get; set; }
        public string HTMLImageMap { get; set; }
        public int HTMLStart { get; set; }
        public byte HTMLControls { get; set; }
        public short HTMLLoop { get; set; }
        public short HTMLNumLoop { get; set; }
        public byte[] EmbeddedPicture { get; set; }
        public string EmbeddedPictureExt { get; set; }

        public AdditionalFiles WebAdditionalFiles { get; private set; }

        internal override void OnLoaded(Row row)
        {
            WebAdditionalFiles = AdditionalFiles.FromText(row["AdditionalFiles"]);
            if (EmbeddedPicture == null)
            {
                EmbeddedPicture = new byte[0];
            }
        }

        internal override void OnSaving(Row row)
        {
            base.OnSaving(row);
            row["AdditionalFiles"] = WebAdditionalFiles.ToText();
        }
    }

    public class WebURL
    {
        public string Target { get; set; }

        public string Description { get; set; }
    }

    public class HyperLink : BaseObject
    {
        public HyperLink(Library library)
            : base(library, "HYPERLINK")
        {
            HyperLinksTargets = new Relations(library);
            WebURLs = new List<WebURL>();
        }

        public HyperLink(Library library, int objectId)
            : base(library, objectId)
        {
        }

        protected override bool IsOfType(string objectType) { return objectType == "HYPERLINK"; }

        public byte IncludeInDocument { get; set; }
        public byte IncludeInHelp { get; set; }
        public byte IncludeInHTML { get; set; }
        public short LinkType { get; set; }
        public string ReferenceText { get; set; }
        public short IncludeHeading { get; set; }
        public byte PageNumber { get; set; }
        public string PageNumRefText { get; set; }
        public byte Enclose { get; set; }
        public short NoteNumberType { get; set; }
        public int NoteNumberFormat { get; set; }
        public string NoteCustomRef { get; set; }
        public short JumpType { get; set; }
        public int WindowID { get; set; }
        public byte IncludeButton { get; set; }
        public byte RemUnderline { get; set; }
        public short HTMLJumpType { get; set; }
        public string HTMLTarget { get; set; }
        public byte HTMLUseJavaScript { get; set; }
        public byte HTMLToolbar { get; set; }
        public byte HTMLResize { get; set; }
        public byte HTMLStatus { get; set; }
        public string HHFontName { get; set; }
        public string HHFontSize { get; set; }
        public string HHMarginsLR { get; set; }
        public string HHMarginsTB { get; set; }
        public string HTMLSizeHeight { get; set; }
        public string HTMLSizeWidth { get; set; }
        public string HTMLPositionTop { get; set; }
        public string HTMLPositionLeft { get; set; }
        public int HTMLJumpStyle { get; set; }

        public Relations HyperLinksTargets { get; private set; }

        public List<WebURL> WebURLs { get; private set; }

        internal override void OnLoaded(Row row)
        {
            HyperLinksTargets = new Relations(Library);
            foreach (int targetId in row.Get<List<int>>("Targets") ?? new List<int>())
            {
                Relation target = Library.FindRelation(targetId);
                if (target != null)
                {
                    HyperLinksTargets.Add(target);
                }
            }
            WebURLs = new List<WebURL>();
            foreach (string line in (row["WebURLs"] ?? string.Empty).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = line.Split('\t');
                WebURLs.Add(new WebURL { Target = parts[0], Description = parts.Length > 1 ? parts[1] : string.Empty });
            }
        }

        internal override void OnSaving(Row row)
        {
            base.OnSaving(row);
            row.Set("Targets", HyperLinksTargets.Where(t => t != null).Select(t => t.ObjectID).ToList());
            row["WebURLs"] = string.Join("\n", WebURLs.Select(u => u.Target + "\t" + u.Description));
        }

        internal override IEnumerable<int> ChildIds()
        {
            return HyperLinksTargets.Where(t => t != null).Select(t => t.ObjectID);
        }
    }

    public enum StyleTypes
    {
        Character,
        Paragraph
    }

    public class Style : BaseObject
    {
        public Style(Library library)
            : base(library, "STYLE")
        {
        }

        public Style(Library library, int objectId)
            : base(library, objectId)
        {
        }

        protected override bool IsOfType(string objectType) { return objectType == "STYLE"; }

        public StyleTypes StyleType { get; set; }
        public bool IsDefault { get; set; }
        public string FontName { get; set; }
        public float FontSize { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public int IncludeInHTML { get; set; }
    }

    public class PublishProfile : BaseObject
    {
        public PublishProfile(Library library)
            : base(library, "PUBLISHPROFILE")
        {
        }

        public PublishProfile(Library library, int objectId)
            : base(library, objectId)
        {
        }

        protected override bool IsOfType(string objectType) { return objectType == "PUBLISHPROFILE"; }

        public Publish.PublishType PublishFormat { get; set; }

        /// <summary>
        /// The books the profile publishes; none means every book.
        /// </summary>
        public List<int> BookIds { get; set; }
    }

    /// <summary>
    /// A light view of an object, as lists and searches return it.
    /// </summary>
    public class Relation
    {
        internal Relation(Library library, Row row)
        {
            Library = library;
            ObjectID = row.Id;
            ObjectType = row["ObjectType"];
            Description = row["Description"];
            IsTemplate = row.Get<byte>("IsTemplate") != 0;
            GUID = row["ObjtGUID"];
            ObjectKey = row.Get<int>("ObjectKey");
            Version = row.Get<int>("Version");
            BasedOnID = row.Get<int>("BasedOn");
            Row template = BasedOnID > 0 ? library.Store.Get(BaseObject.ObjectTable, BasedOnID) : null;
            BasedOnText = template == null ? string.Empty : template["Description"];
            FolderID = row.Get<int>("FolderID");
            StateID = row.Get<int>("StateID");
            ModifiedBy = row["ModifiedBy"];
            Modified = row.Get<DateTime>("Modified");
            ModifiedID = row.Get<int>("ModifiedID");
            VariantParentID = row.Get<int>("VariantParentID");
            StructureIsValid = StructureFunctions.Validate(library, BasedOnID, BaseObject.Children(row)) != ObjectStructureValidity.Invalid;
        }

        public Library Library { get; private set; }
        public int ObjectID { get; private set; }
        public string ObjectType { get; private set; }
        public string Description { get; private set; }
        public bool IsTemplate { get; private set; }
        public string GUID { get; private set; }
        public int ObjectKey { get; private set; }
        public int Version { get; private set; }
        public int BasedOnID { get; private set; }
        public string BasedOnText { get; private set; }
        public int FolderID { get; private set; }
        public int StateID { get; private set; }
        public string ModifiedBy { get; private set; }
        public DateTime Modified { get; private set; }
        public int ModifiedID { get; private set; }
        public int VariantParentID { get; private set; }
        public bool StructureIsValid { get; private set; }

        public VariableAssignments VariantCriteria
        {
            get
            {
                var criteria = new VariableAssignments(Library) { ObjectID = ObjectID };
                criteria.LoadVariantCriteria();
                return criteria.Count == 0 ? null : criteria;
            }
        }

        public bool VariantHasChildren
        {
            get { return Library.Store.Rows(BaseObject.ObjectTable).Any(r => r.Get<int>("VariantParentID") == ObjectID); }
        }

        public static Relation Copy(Relation relation)
        {
            return (Relation)relation.MemberwiseClone();
        }
    }

    public class Relations : IEnumerable<Relation>
    {
        private readonly List<Relation> _relations = new List<Relation>();

        public Relations(Library library)
        {
        }

        public int Count { get { return _relations.Count; } }

        public Relation this[int index] { get { return _relations[index]; } }

        public void Add(Relation relation)
        {
            _relations.Add(relation);
        }

        public void Clear()
        {
            _relations.Clear();
        }

        public ListOfIDs ToListOfIDs()
        {
            var ids = new ListOfIDs();
            ids.AddRange(_relations.Select(r => r.ObjectID));
            return ids;
        }

        public Relation get_ItemFromObjectID(int objectId)
        {
            return _relations.FirstOrDefault(r => r.ObjectID == objectId);
        }

        public IEnumerator<Relation> GetEnumerator()
        {
            return _relations.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ListOfIDs : List<int>
    {
    }

    public class History : StoredItem, IEnumerable<HistoryItem>
    {
        internal const string HistoryTable = "History";

        private readonly List<HistoryItem> _items = new List<HistoryItem>();

        public enum StatusType
        {
            LoadFromFileOnly,
            LoadSmart
        }

        public History(Library library)
            : base(library)
        {
        }

        internal override string TableName { get { return HistoryTable; } }

        internal override int Id { get; set; }

        public int ObjectID { get; set; }
        public string GUID { get; set; }
        public StatusType LoadStatus { get; set; }

        /// <summary>
        /// Loads the object's history, newest first.
        /// </summary>
        public void Load()
        {
            _items.Clear();
            _items.AddRange(LoadAll(Library, () => new HistoryItem(Library), r => r.Get<int>("ObjectID") == ObjectID).OrderByDescending(i => i.ModifiedID));
        }

        public IEnumerator<HistoryItem> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal static string ToXml(Row row)
        {
            var doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Object");
            root.SetAttribute("ObjectID", row.Id.ToString());
            doc.AppendChild(root);
            foreach (var field in row.Fields)
            {
                XmlElement element = doc.CreateElement(field.Key);
                element.InnerText = field.Value;
                root.AppendChild(element);
            }
            return doc.OuterXml;
        }
    }

    public class HistoryItem : StoredItem
    {
        internal HistoryItem(Library library)
            : base(library)
        {
        }

        internal override string TableName { get { return History.HistoryTable; } }

        internal override int Id { get { return ModifiedID; } set { ModifiedID = value; } }

        public int ModifiedID { get; set; }
        public int ObjectID { get; set; }
        public DateTime Modified { get; set; }
        public string ModifiedBy { get; set; }
        public int ModifiedType { get; set; }
        public int ObjectXMLStatus { get; set; }
        public string ObjectXML { get; set; }
    }

    public class LockByUserException : Exception
    {
        internal LockByUserException(int objectId, string lockedBy, int sessionId)
            : base(string.Format("Object {0} is locked by {1}.", objectId, lockedBy))
        {
            ObjectID = objectId;
            LockedBy = lockedBy;
            SessionID = sessionId;
        }

        public int ObjectID { get; private set; }
        public string LockedBy { get; private set; }
        public int SessionID { get; private set; }
    }
}
