/*
 * Gives style information over a single shared service instance. The two default-style methods ask
 * the library for the default style id of a given type and turn it into a brief through the
 * ObjectCommon service. GetStyleSheet queries every STYLE object the caller may see, variants
 * included, and joins each one's CSS, one per line. Every failure is rethrown through
 * WrapException.
 */
namespace Belbedor.API.Services
{
    using System;
    using System.Linq;
    using System.ServiceModel;
    using System.Text;

    using Belbedor.API.Dto;
    using Belbedor.API.Server;
    using Belbedor.API.Exceptions;

    using Belbedor.Framework.Logging;

    using BelbeDor;


    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    [APIService(Address = "Style", Contract = typeof(IStyle))]
    public class Style : ServiceBase, IStyle
    {
        private static readonly Logger _logger = LoggerManager.GetLogger(typeof(Style));

        public Style()
        {
        }

        /// <summary>
        /// Gets the basic details of default character style 
        /// </summary>
        /// <returns>Basic details of default character style</returns>
        public ObjectBrief GetDefaultCharacterStyle()
        {
            this.ValidateMethodCall(AccessType.Read);

            try
            {
                StyleTypes styleType = StyleTypes.Character;
                // StyleDefault takes the style type by ref.
                int defaultStyleId = Library.StyleDefault(ref styleType);
                
                ObjectCommon svcObjectCommon = GetServiceInstance<ObjectCommon>();

                return svcObjectCommon.GetObjectBrief(defaultStyleId);
            }
            catch (Exception e)
            {
                throw WrapException(e);
            }
        }
        
        /// <summary>
        /// Gets the basic details of default paragraph style 
        /// </summary>
        /// <returns>Basic details of default paragraph style</returns>
        public ObjectBrief GetDefaultParagraphStyle()
        {
            this.ValidateMethodCall(AccessType.Read);

            try
            {
                StyleTypes styleType = StyleTypes.Paragraph;
                int defaultStyleId = Library.StyleDefault(ref styleType);

                ObjectCommon svcObjectCommon = GetServiceInstance<ObjectCommon>();

                return svcObjectCommon.GetObjectBrief(defaultStyleId);
            }
            catch (Exception e)
            {
                throw WrapException(e);
            }
        }

        public string GetStyleSheet()
        {
            this.ValidateMethodCall(AccessType.Read);

            try
            {
                StringBuilder stylesheet = new StringBuilder();
                
                BelbeDor.RelationsQueries.ObjectType query =
                    new BelbeDor.RelationsQueries.ObjectType
                    ("STYLE", true, false);

                // With security applied, the sheet holds only styles visible to the caller, so
                // different callers can get different CSS.
                query.ApplySecurity = true;
                query.IncludeVariants = true;
                
                BelbeDor.Relations styleSet = Library.RelationFactory.GetRelations(query);

                foreach (BelbeDor.Relation styleRelation in styleSet)
                {
                    BelbeDor.Style style = new BelbeDor.Style(Library, styleRelation.ObjectID);
                    // The flag is set only on the loaded copy and is never committed. Every listed
                    // style is published, even one that is normally left out of HTML.
                    style.IncludeInHTML = 1;

                    // Each style's CSS is appended followed by a line break. With no visible
                    // styles the result is an empty string.
                    stylesheet.AppendLine(
                            BelbeDor.Publish.PublishHTML.CSSPublish(
                            style,
                            0,
                            BelbeDor.Publish.PublishType.Preview
                            )
                        );
                }

                return stylesheet.ToString();
            }
            catch (Exception e)
            {
                throw WrapException(e);
            }
        }
    }
}
