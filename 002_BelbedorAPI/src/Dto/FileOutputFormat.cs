using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// File Output Format
    /// </summary>
    [DataContract]
	public enum FileOutputFormat
	{
        /// <summary>
        /// Source
        /// </summary>
        [EnumMember]
        Source = 0,

        /// <summary>
        /// Gif
        /// </summary>
        [EnumMember]
        Gif = 1,

        /// <summary>
        /// Bitmap
        /// </summary>
        [EnumMember]
        Bmp = 2,

        /// <summary>
        /// PNG
        /// </summary>
        [EnumMember]
        Png = 3,
		/// <summary>
        /// JPEG
        /// </summary>
        [EnumMember]
        Jpeg = 4,

        /// <summary>
        /// WMF
        /// </summary>
        [EnumMember]
        Wmf = 5,

        /// <summary>
        /// TIFF
        /// </summary>
        [EnumMember]
        Tiff = 6,

        /// <summary>
        /// EPS
        /// </summary>
        [EnumMember]
        Eps = 7
	}
}
