using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
	[System.Serializable]
	[DataContract]
	public class Book : BaseObject
	{
		/// <summary>
		/// Both lists start empty so callers can add entries without creating them.
		/// </summary>
		public Book()
		{
			WebAdditionalFiles = new List<string>();
			TableOfContents = new List<BookTocEntry>();
		}

		/// <summary>
		/// Gets BaseObjectType as ObjectType.Book.
		/// </summary>
		[DataMember]
		public override ObjectType ObjectType
		{
			// The type is fixed to Book, so a deserialized value is ignored.
			get { return ObjectType.Book; }
			// The empty setter exists only so the serializer can write the member.
			set { }
		}

		/// <summary>
		/// Gets or sets a value indicating whether book should be include in print outputs.
		/// </summary>
		[DataMember]
		public bool IncludeInPrint { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether book should be include in Help outputs.
		/// </summary>
		[DataMember]
		public bool IncludeInHelp { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether book should be include in Web outputs.
		/// </summary>
		[DataMember]
		public bool IncludeInWeb { get; set; }

		/// <summary>
		/// Gets or sets title for use in print outputs.
		/// </summary>
		[DataMember]
		public string PrintTitle { get; set; }

		/// <summary>
		/// Gets or sets name of the optional print super title (prefix).
		/// </summary>
		[DataMember]
		public string PrintSuperTitle { get; set; }

		/// <summary>
		/// Gets or sets name of the optional print sub title (suffix).
		/// </summary>
		[DataMember]
		public string PrintSubTitle { get; set; }

		/// <summary>
		/// Gets or sets version of the book in print output.
		/// </summary>
		[DataMember]
		public string PrintVersion { get; set; }

		/// <summary>
		/// Gets or sets author information for the book in print output.
		/// </summary>
		[DataMember]
		public string PrintByLine { get; set; }

		/// <summary>
		/// Gets or sets name of the template used for print output.
		/// </summary>
		[DataMember]
		public string PrintWordTemplate { get; set; }

		/// <summary>
		/// Gets or sets title for use when */offline publishing*/ the help file.
		/// </summary>
		[DataMember]
		public string HelpTitle { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether to include the macro header in the
		/// *//offline publishing//* header file.
		/// </summary>
		[DataMember]
		public int HelpMacro { get; set; }

		/// <summary>
		/// Gets or sets a value indicating the level of compression to be used
		/// when publishing Help.
		/// </summary>
		[DataMember]
		public HelpCompression HelpCompression { get; set; }

		/// <summary>
		/// Gets or sets filename portion to use when publishing Help.
		/// </summary>
		[DataMember]
		public string HelpFileName { get; set; }

		/// <summary>
		/// Gets or sets copyright information for exported helpfiles.
		/// </summary>
		[DataMember]
		public string HelpCopyright { get; set; }

		/// <summary>
		/// Gets or sets citation information for exported helpfiles.
		/// </summary>
		[DataMember]
		public string HelpCitation { get; set; }

		/// <summary>
		/// Gets or sets prefix for topics in related topic URLs for help.
		/// </summary>
		[DataMember]
		public string HelpLinkPrefix { get; set; }

		/// <summary>
		//// Gets or sets topic offset number to mark the start of the related topic links.
		/// </summary>
		/// <remarks>
		/// Links before this number will be done as external links, links after
		/// this number will be treated as internal links.
		/// </remarks>
		[DataMember]
		public int HelpLinkTopicOffset { get; set; }

		/// <summary>
		/// Gets or sets include file to generate popup-text files for help file links
		/// for non-browser help.
		/// </summary>
		[DataMember]
		public string HelpLinkIncludeFile { get; set; }		

		/// <summary>
		/// Gets or sets title for Web publishing.
		/// </summary>
		[DataMember]
		public string WebTitle { get; set; }

		/// <summary>
		/// Gets or sets optional prefix part for Web publishing.
		/// </summary>
		[DataMember]
		public string WebSuperTitle { get; set; }

		/// <summary>
		/// Gets or sets version of the book in Web output.
		/// </summary>
		[DataMember]
		public string WebVersion { get; set; }

		/// <summary>
		/// Gets or sets author information for the book in Web output.
		/// </summary>
		[DataMember]
		public string WebByLine { get; set; }

		/// <summary>
		/// Gets or sets base URL on the Web server for Web publishing.
		/// </summary>
		/// <remarks>
		/// This is the URL of the web site (e.g. http://website/myfolder).
		/// </remarks>
		[DataMember]
		public string WebBaseUrl { get; set; }

		/// <summary>
		/// Gets or sets base font size for the Web pages.
		/// </summary>
		[DataMember]
		public int WebBaseFontSize { get; set; }

		/// <summary>
		/// Gets or sets user-defined name of the Web publishing template for frames.
		/// </summary>
		[DataMember]
		public string WebFramesetTemplate { get; set; }

		/// <summary>
		/// Gets or sets list of additional for Web publishing.
		/// </summary>
		/// <remarks>
		/// Additional files are resources that Web pages use.
		/// </remarks>
		[DataMember]
		public IList<string> WebAdditionalFiles { get; set; }

		/// <summary>
		/// Gets list of TOC entries that are nested within this book.
		/// </summary>
		[DataMember]
		public IList<BookTocEntry> TableOfContents { get; set; }
	}
}
