using System;
using System.ServiceModel;
using System.Xml;
using Belbedor.API.Business;
using Belbedor.API.Dto;
using Belbedor.Framework.Logging;
using Belbedor.API.Exceptions;
using Belbedor.API.Server;

namespace Belbedor.API.Services
{
	/// <summary>
	/// This service is responsible for managing topics and their text.
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
	[APIService(Address = "Topic", Contract = typeof(ITopic))]
	public class Topic : ServiceBase, ITopic
	{
		#region Class members
		private static readonly Logger _logger;
		#endregion

		#region Constructors
		/// <summary>
		/// The static constructor.
		/// </summary>
		static Topic()
		{
			_logger = LoggerManager.GetLogger(typeof (Topic));
		}

		/// <summary>
		/// The default constructor.
		/// </summary>
		public Topic()
		{
		}
		#endregion

		#region ITopic Members
		/// <summary>
		/// Gets the topic for specified identifier.
		/// </summary>
		/// <param name="topicId">The topic identifier.</param>
		/// <returns>Topic with specified identifier.</returns>
		/// <exception cref="IdentifierException">Throws when topic with specified identifier does not exist.</exception>
		public Belbedor.API.Dto.Topic Get(Int32 topicId)
		{
			ValidateMethodCall(AccessType.Read);

			try
			{
				BelbeDor.Topic coreTopic = new BelbeDor.Topic(Library, topicId);
				EnsurePermissions(coreTopic.FolderID, coreTopic.StateID, Permission.Read);

				return DtoFactory.CreateTopic(coreTopic);
			}
			catch (BelbeDor.ObjectNotExist)
			{
				throw new IdentifierException(topicId);
			}
			catch (System.Exception fex)
			{
				throw WrapException(fex);
			}
		}

		/// <summary>
		/// Creates a topic, applying its template when it has one.
		/// </summary>
		/// <param name="topic">The topic to create; its ObjectId and Guid, when given, must be unused.</param>
		/// <returns>The created topic.</returns>
		public Belbedor.API.Dto.Topic Create(Belbedor.API.Dto.Topic topic)
		{
			ValidateMethodCall(AccessType.Write);

			try
			{
				EnsureObjectCreatePermissions(topic);

				if (topic.ObjectId > 0 && GetServiceInstance<ObjectCommon>().CheckExists(topic.ObjectId))
				{
					throw new IdentifierException(topic.ObjectId);
				}
				if (!topic.Guid.Equals(Guid.Empty) && GetServiceInstance<ObjectCommon>().CheckExistsByGuid(topic.Guid))
				{
					throw new IdentifierException(topic.Guid);
				}

				BelbeDor.Topic coreTopic = new BelbeDor.Topic(Library);
				CoreObjectFactory.SetTopicProperties(coreTopic, topic, true);
				if (coreTopic.BasedOn != topic.BasedOnId)
					coreTopic.ApplyTemplate(topic.BasedOnId);
				coreTopic.Commit();

				return DtoFactory.CreateTopic(coreTopic);
			}
			catch (System.Exception fex)
			{
				throw WrapException(fex);
			}
		}

		/// <summary>
		/// Updates the topic's properties, holding its lock while it is written.
		/// </summary>
		/// <param name="topic">The topic with its new properties.</param>
		public void Update(Belbedor.API.Dto.Topic topic)
		{
			ValidateMethodCall(AccessType.Write);

			try
			{
				using (ImplicitObjectLocker locker = new ImplicitObjectLocker(this, topic.ObjectId))
				{
					BelbeDor.Topic coreTopic = new BelbeDor.Topic(Library, topic.ObjectId);
					EnsurePermissions(coreTopic.FolderID, coreTopic.StateID, Permission.Write);

					CoreObjectFactory.SetTopicProperties(coreTopic, topic, false);
					if (coreTopic.BasedOn != topic.BasedOnId)
						coreTopic.ApplyTemplate(topic.BasedOnId);
					coreTopic.Commit();
				}
			}
			catch (System.Exception fex)
			{
				throw WrapException(fex);
			}
		}

		/// <summary>
		/// Gets the topic's text as XML.
		/// </summary>
		/// <param name="topicId">The topic identifier.</param>
		/// <returns>The topic text XML.</returns>
		public string GetTopicTextXml(int topicId)
		{
			ValidateMethodCall(AccessType.Read);

			try
			{
				EnsureTopicReadable(topicId);
				return Library.GetTopicTextAsXMLFromObjectID(topicId);
			}
			catch (System.Exception fex)
			{
				throw WrapException(fex);
			}
		}

		/// <summary>
		/// Saves the topic's text from XML. Text that is not well-formed XML is refused with a
		/// validation fault and not stored.
		/// </summary>
		/// <param name="topicId">The topic identifier.</param>
		/// <param name="topicText">The topic text XML.</param>
		public void SaveTopicTextFromXml(int topicId, string topicText)
		{
			ValidateMethodCall(AccessType.Write);

			try
			{
				using (ImplicitObjectLocker locker = new ImplicitObjectLocker(this, topicId))
				{
					BelbeDor.Topic coreTopic = new BelbeDor.Topic(Library, topicId);
					EnsurePermissions(coreTopic.FolderID, coreTopic.StateID, Permission.Write);

					try
					{
						coreTopic.TextBlocks = new BelbeDor.TextFragmentation.XMLToTextBlocks(Library).ConvertToTextBlocks(topicText);
					}
					catch (XmlException ex)
					{
						throw new ValidationException("topicText", topicText, ex.Message);
					}
					coreTopic.Commit();
				}
			}
			catch (BelbeDor.ObjectNotExist)
			{
				throw new IdentifierException(topicId);
			}
			catch (System.Exception fex)
			{
				throw WrapException(fex);
			}
		}

		/// <summary>
		/// Gets the topic's text as XML with its embedded topics, variables and hyperlinks resolved for a book.
		/// </summary>
		/// <param name="objectId">The topic identifier.</param>
		/// <param name="bookId">The book identifier.</param>
		/// <returns>The resolved topic text XML.</returns>
		public string GetResolvedTopicTextXml(int objectId, int bookId)
		{
			ValidateMethodCall(AccessType.Read);

			try
			{
				EnsureTopicReadable(objectId);
				if (!GetServiceInstance<ObjectCommon>().CheckExistsWithObjectType(bookId, ObjectType.Book))
				{
					throw new IdentifierException(bookId);
				}
				return new TopicTextResolver(Library).Resolve(objectId, bookId);
			}
			catch (System.Exception fex)
			{
				throw WrapException(fex);
			}
		}

		/// <summary>
		/// Gets the topic's text as XHTML.
		/// </summary>
		/// <param name="topicId">The topic identifier.</param>
		/// <returns>The topic text XHTML.</returns>
		public string GetTopicXhtml(int topicId)
		{
			ValidateMethodCall(AccessType.Read);

			try
			{
				EnsureTopicReadable(topicId);
				var converter = new BelbeDor.TopicTextConverter.ConvertTopicXmlToHtml(Library, false, true);
				return converter.Convert(Library.GetTopicTextAsXMLFromObjectID(topicId), topicId);
			}
			catch (System.Exception fex)
			{
				throw WrapException(fex);
			}
		}

		#endregion

		#region Private methods
		private void EnsureTopicReadable(int topicId)
		{
			if (!GetServiceInstance<ObjectCommon>().CheckExistsWithObjectType(topicId, ObjectType.Topic))
			{
				throw new IdentifierException(topicId);
			}
			EnsurePermissionsForObject(topicId, Permission.Read);
		}
		#endregion
	}
}
