using System;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// Topic data object.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Topic : BaseObject
    {
        #region Ctor

        /// <summary>
        /// Creates a new object.
        /// </summary>
        public Topic()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public override ObjectType ObjectType
        {
            // Always reports Topic, whatever value was assigned or received, so the kind of a
            // topic cannot be changed through this object. Because the override is itself a data
            // member, Topic is written out on serialization like any other member.
            get { return ObjectType.Topic; }
            // The setter stays so that data-contract serialization has a settable member to read
            // into. Incoming values are dropped rather than rejected, so a client that sends
            // another ObjectType gets no error and sees Topic on the next read. The members below
            // all use EmitDefaultValue = true, so false, 0 and null are written explicitly instead
            // of being omitted.
            set { }
        }

        #region Print Output

        /// <summary>
        /// Include topic in print output.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public bool IncludeInPrint { get; set; }

        /// <summary>
        /// Heading.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public string PrintHeading { get; set; }

        /// <summary>
        /// Print Heading Style Identifier.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public int PrintHeadingStyleId { get; set; }

        /// <summary>
        /// Super Heading.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public string PrintSuperHeading { get; set; }

        /// <summary>
        /// Heading autonumber style.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public HeadingAutoNumberStyle PrintHeadingAutoNumberStyle { get; set; }

        /// <summary>
        /// Print break.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public PrintBreakType PrintBreak { get; set; }

        /// <summary>
        /// Override media Identifier.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public int PrintMediaId { get; set; }

        #endregion

        #region Help Output

        /// <summary>
        /// Include topic in help output.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public bool IncludeInHelp { get; set; }

        /// <summary>
        /// Help heading.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public string HelpHeading { get; set; }

        /// <summary>
        /// Help heading style identifier.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public int HelpHeadingStyleId { get; set; }

        /// <summary>
        /// Non-scrolling.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public bool HelpNonScrolling { get; set; }

        /// <summary>
        /// Macro identifier.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public int HelpMacroId { get; set; }

        /// <summary>
        /// Include in browse sequence.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public bool HelpIncludeInBrowseSequence { get; set; }

        /// <summary>
        /// Start a new browse sequence at this topic.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public bool HelpStartNewBrowseSequence { get; set; }

        /// <summary>
        /// Window identifier.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public int HelpWindowId { get; set; }

        /// <summary>
        /// Help toc display.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public HelpTocDisplayType HelpTocDisplay { get; set; }

        /// <summary>
        /// Help toc macro identifier.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public int HelpTocMacroId { get; set; }

        #endregion

        #region Html Output

        /// <summary>
        /// Include topic in web output.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public bool IncludeInWeb { get; set; }

        /// <summary>
        /// Web heading.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public string WebHeading { get; set; }

        /// <summary>
        /// Web filename.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public string WebFilename { get; set; }

        /// <summary>
        /// Media identifier.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public int WebMediaId { get; set; }

        /// <summary>
        /// Start new page.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public bool WebStartNewPage { get; set; }

        /// <summary>
        /// Html Title.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public string WebTitle { get; set; }
        #endregion

        #endregion
    }
}
