/*
 * Carries a file object across the service boundary together with separate output settings for
 * print, help and web. The three IncludeIn flags say which outputs use the file, and each output
 * has its own group of properties. Print and help sizes are floats, while the web layout values
 * are plain strings. ObjectType is fixed to File whatever a caller or payload sends. The
 * constructor gives WebAdditionalFiles an empty list, but only for objects built through it.
 */
namespace Belbedor.API.Dto
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [Serializable]
    [DataContract]
    public class File : BaseObject
    {
        [DataMember]
        public override ObjectType ObjectType
        {
            get
            {
                // The getter ignores any stored value, so every instance reports File.
                return Dto.ObjectType.File;
            }
            // The setter is empty so the member can still be deserialized, since
            // DataContractSerializer needs a setter; any incoming value is discarded.
            set
            {
            }
        }


        #region Common Properties
        /// <summary>
        /// The three IncludeIn flags are independent, so a file can go to any mix of print, help
        /// and web output.
        /// </summary>
        [DataMember]
        public bool IncludeInPrint { get; set; }

        [DataMember]
        public bool IncludeInHelp { get; set; }

        [DataMember]
        public bool IncludeInWeb { get; set; }

        [DataMember]
        public int HyperlinkId { get; set; }
        #endregion

        #region Print Properties
        [DataMember]
        public FilePrintSourceType PrintSourceType { get; set; }

        [DataMember]
        public string PrintDirectory { get; set; }

        [DataMember]
        public string PrintFileName { get; set; }

        [DataMember]
        public FileOutputFormat PrintOutputFormat { get; set; }

        [DataMember]
        public int PrintParagraphStyleId { get; set; }

        [DataMember]
        public FileSizingMethod PrintSizingMethod { get; set; }

        /// <summary>
        /// Scale and size pairs are both kept whatever PrintSizingMethod holds, and nothing here
        /// clears the pair that is not in use.
        /// </summary>
        [DataMember]
        public float PrintScaleWidth { get; set; }

        [DataMember]
        public float PrintScaleHeight { get; set; }

        [DataMember]
        public float PrintSizeWidth { get; set; }

        [DataMember]
        public float PrintSizeHeight { get; set; }

        [DataMember]
        public string PrintCaption { get; set; }

        [DataMember]
        public FileCaptionPosition PrintCaptionPosition { get; set; }

        [DataMember]
        public FileLabelType PrintLabelType { get; set; }

        [DataMember]
        public FileBorderStyle PrintBorderTop { get; set; }

        [DataMember]
        public FileBorderStyle PrintBorderBottom { get; set; }

        [DataMember]
        public FileBorderStyle PrintBorderLeft { get; set; }

        [DataMember]
        public FileBorderStyle PrintBorderRight { get; set; }
        #endregion

        #region Help Properties
        [DataMember]
        public FileHelpSourceType HelpSourceType { get; set; }

        [DataMember]
        public string HelpDirectory { get; set; }

        [DataMember]
        public string HelpFileName { get; set; }

        [DataMember]
        public FileOutputFormat HelpOutputFormat { get; set; }

        [DataMember]
        public int HelpParagraphStyleId { get; set; }

        [DataMember]
        public FileSizingMethod HelpSizingMethod { get; set; }

        /// <summary>
        /// The help settings mirror the print group, with separate values, so changes to one output
        /// do not affect the other.
        /// </summary>
        [DataMember]
        public float HelpScaleWidth { get; set; }

        [DataMember]
        public float HelpScaleHeight { get; set; }

        [DataMember]
        public float HelpSizeWidth { get; set; }

        [DataMember]
        public float HelpSizeHeight { get; set; }

        /// <summary>
        /// The bitmap and video flags below are plain values, and nothing here checks them against
        /// HelpOutputFormat.
        /// </summary>
        [DataMember]
        public FileHelpBitmapAlignment HelpBitmapAlignment { get; set; }

        [DataMember]
        public bool HelpBitmapTransparent { get; set; }

        [DataMember]
        public bool HelpVideoShowPlayBar { get; set; }

        [DataMember]
        public bool HelpVideoShowMenuButton { get; set; }

        [DataMember]
        public bool HelpVideoAutoRepeat { get; set; }

        [DataMember]
        public bool HelpVideoAutoPlay { get; set; }
        #endregion

        #region Web Properties
        [DataMember]
        public FileWebSourceType WebSourceType { get; set; }

        [DataMember]
        public string WebDirectory { get; set; }

        [DataMember]
        public string WebFileName { get; set; }

        [DataMember]
        public FileOutputFormat WebOutputFormat { get; set; }

        [DataMember]
        public string WebAlternateText { get; set; }

        /// <summary>
        /// Web size, spacing and border values are strings, unlike the numeric print and help
        /// sizes, so they pass through as text and are not parsed or checked here.
        /// </summary>
        [DataMember]
        public string WebSizeWidth { get; set; }

        [DataMember]
        public string WebSizeHeight { get; set; }

        [DataMember]
        public string WebSpacingHorizontal { get; set; }

        [DataMember]
        public string WebSpacingVertical { get; set; }

        [DataMember]
        public FileWebAlignment WebAlignment { get; set; }

        [DataMember]
        public string WebBorder { get; set; }

        [DataMember]
        public string WebImageMap { get; set; }

        [DataMember]
        public FileWebStartVideo WebStartVideo { get; set; }

        [DataMember]
        public bool WebVideoControls { get; set; }

        [DataMember]
        public FileWebVideoReplay WebVideoReplay { get; set; }

        /// <summary>
        /// This is a short, so the replay count must lie between -32768 and 32767.
        /// </summary>
        [DataMember]
        public short WebVideoReplayAmount { get; set; }


        [DataMember]
        public IList<string> WebAdditionalFiles { get; set; }

        #endregion

        /// <summary>
        /// The list is created here so that code building a File can add entries straight away.
        /// Deserializers that skip constructors, as DataContractSerializer does, leave it as the
        /// payload sets it, which can be null.
        /// </summary>
        public File()
            : base()
        {
            WebAdditionalFiles = new List<string>();
        }
    }
}
