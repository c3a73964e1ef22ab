using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>Information about a Hyperlink</summary>
    [Serializable]
    [DataContract]
    public class Hyperlink : BaseObject
    {
        #region Properties

        /// <summary>The type of object this represents</summary>
        [DataMember]
        public override ObjectType ObjectType
        {
            // The type is fixed, and the empty setter lets serialization assign the member without
            // changing it.
            get { return ObjectType.Hyperlink; }
            set {}
        }

        /// <summary>Will the link be included for Print outputs (PDF)?</summary>
        [DataMember]
        public bool IncludeInPrint { get; set; }

        /// <summary>Will the link be included for Help outputs (HTML Help)?</summary>
        [DataMember]
        public bool IncludeInHelp { get; set; }

        /// <summary>Will the link be included for Web outputs?</summary>
        [DataMember]
        public bool IncludeInWeb { get; set; }

        /// <summary>Print Link Type if printed (PDF)</summary>
        [DataMember]
        public PrintLinkType PrintLinkType { get; set; }

        /// <summary>Print Cross Reference Text (if Print Link Type is CrossReference)</summary>
        [DataMember]
        public string PrintCrossReferenceText { get; set; }

        /// <summary>Print Cross Reference Include Heading (if Print Link Type is CrossReference)</summary>
        [DataMember]
        public PrintCrossReferenceIncludeHeading PrintCrossReferenceIncludeHeading { get; set; }

        /// <summary>Print Cross Reference Include Page Number (if Print Link Type is CrossReference)</summary>
        [DataMember]
        public bool PrintCrossReferenceIncludePageNumber { get; set; }

        /// <summary>Print Cross Reference Include Page Number Text (if Print Link Type is CrossReference)</summary>
        [DataMember]
        public string PrintCrossReferenceIncludePageNumberText { get; set; }

        /// <summary>Print Cross Reference Brackets (if Print Link Type is CrossReference)</summary>
        [DataMember]
        public bool PrintCrossReferenceBrackets { get; set; }

        /// <summary>Print Footnote Number Type (if Print Link Type is Footnote)</summary>
        [DataMember]
        public PrintFootnoteNumberType PrintFootnoteNumberType { get; set; }

        /// <summary>Print Footnote Number Format (if Print Link Type is Footnote)</summary>
        [DataMember]
        public PrintFootnoteNumberFormat PrintFootnoteNumberFormat { get; set; }

        /// <summary>Print Footnote Custom (if Print Link Type is Footnote)</summary>
        [DataMember]
        public string PrintFootnoteCustom { get; set; }

        /// <summary>The appearance of the link in Help</summary>
        [DataMember]
        public HelpLinkType HelpLinkType { get; set; }

        /// <summary>The linked topic will be viewed in the specified window (-1 to create a new window) (for Drop-down and Hotspot Help Link Types only</summary>
        [DataMember]
        public int HelpLinkWindow { get; set; }

        /// <summary>A collection of related topics</summary>
        [DataMember]
        public IList<int> TopicTargets { get; set; }

        /// <summary>Add a navigation button? (applies to topic hotspot, drop-down or popup help style links only)</summary>
        [DataMember]
        public bool HelpLinkIncludeButton { get; set; }

        /// <summary>Remove the link underline</summary>
        [DataMember]
        public bool HelpLinkRemoveUnderline { get; set; }

        /// <summary>The type of link in Web</summary>
        [DataMember]
        public WebLinkType WebLinkType { get; set; }

        /// <summary>Details about the web window(s) the link is targeted to</summary>
        [DataMember]
        public IList<HyperlinkWebTarget> WebTargets { get; set; }

        /// <summary>Web Window Name</summary>
        [DataMember]
        public string WebWindowName { get; set; }

        /// <summary>Web Window Use Java Script</summary>
        [DataMember]
        public bool WebWindowUseJavaScript { get; set; }

        /// <summary>Web Window Show Toolbar</summary>
        [DataMember]
        public bool WebWindowShowToolbar { get; set; }

        /// <summary>Web Window Resizable</summary>
        [DataMember]
        public bool WebWindowResizable { get; set; }

        /// <summary>Web Window Status Bar Visible</summary>
        [DataMember]
        public bool WebWindowStatusVisible { get; set; }

        /// <summary>Pop-Up Help Font Name</summary>
        [DataMember]
        public string WebHelpPopupFontName { get; set; }

        /// <summary>Pop-Up Help Font Size</summary>
        [DataMember]
        public string WebHelpPopupFontSize { get; set; }

        /// <summary>Pop-Up Help Vertical Margin in Pixels</summary>
        [DataMember]
        public string WebHelpPopupMarginsVertical { get; set; }

        /// <summary>Pop-Up Help Horizontal Margin in Pixels</summary>
        [DataMember]
        public string WebHelpPopupMarginsHorizontal { get; set; }

        /// <summary>Web Popup Height</summary>
        [DataMember]
        public string WebPopupHeight { get; set; }

        /// <summary>Web Popup Width</summary>
        [DataMember]
        public string WebPopupWidth { get; set; }

        /// <summary>Web Popup position from the left</summary>
        [DataMember]
        public string WebPopupPositionLeft { get; set; }

        /// <summary>Web Webpopup position from the top</summary>
        [DataMember]
        public string WebPopupPositionTop { get; set; }

        /// <summary>Web Drop-down or Pop-up Help Style Overrides (-1 to use Help Window settings, 0 to inherit DHTML Style from book)</summary>
        [DataMember]
        public int WebPopupDHTMLStyleId { get; set; }
        #endregion

        /// <summary>
        /// The collections start out empty, not null, so callers can add targets at once.
        /// Serializers that bypass this constructor may still leave them null.
        /// </summary>
        public Hyperlink()
        {
            TopicTargets = new List<int>();
            WebTargets = new List<HyperlinkWebTarget>();
        }
    }
}
