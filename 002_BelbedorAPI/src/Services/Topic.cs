using System;
using System.ServiceModel;
using System.Xml;
using Belbedor.API.Business;
using Belbedor.API.Dto;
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
		public Topic()
		{
		}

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
		/// Text that is not well-formed XML is refused with a validation fault and not stored.
		/// </summary>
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

		private void EnsureTopicReadable(int topicId)
		{
			if (!GetServiceInstance<ObjectCommon>().CheckExistsWithObjectType(topicId, ObjectType.Topic))
			{
				throw new IdentifierException(topicId);
			}
			EnsurePermissionsForObject(topicId, Permission.Read);
		}
	}
}
