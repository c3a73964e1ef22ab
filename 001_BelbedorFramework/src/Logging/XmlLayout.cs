/*
 * Writes each log4net event as one Entry element with Date, Source, Thread, Level and Message
 * children. An Exception child is added only when the event carries an exception object.
 */
using log4net.Layout;
using System.Xml;

namespace Belbedor.Framework.Logging
{
    public class XmlLayout : XmlLayoutBase
    {
        protected override void FormatXml(XmlWriter writer, log4net.Core.LoggingEvent loggingEvent)
        {
            writer.WriteStartElement("Entry");
            
            writer.WriteStartElement("Date");
            // A time of 14:07:09.123 is written as 14:07.09.123 after the day/month/year part,
            // with a dot between minutes and seconds.
            writer.WriteValue(loggingEvent.TimeStamp.ToString("dd/MM/yyyy HH:mm.ss.fff"));
            writer.WriteEndElement();

            writer.WriteStartElement("Source");
            writer.WriteValue(loggingEvent.LoggerName);
            writer.WriteEndElement();

            writer.WriteStartElement("Thread");
            writer.WriteValue(loggingEvent.ThreadName);
            writer.WriteEndElement();

            writer.WriteStartElement("Level");
            writer.WriteValue(loggingEvent.Level.DisplayName);
            writer.WriteEndElement();

            writer.WriteStartElement("Message");
            // WriteString escapes markup characters, so message text cannot break the Entry
            // element.
            writer.WriteString(loggingEvent.RenderedMessage);
            writer.WriteEndElement();

            if (loggingEvent.ExceptionObject != null)
            {
                writer.WriteStartElement("Exception");
                writer.WriteString(loggingEvent.GetExceptionString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
