using System;
using System.Collections.Generic;
using Belbedor.API.Dto;
using Belbedor.API.Exceptions;
using Belbedor.API.Server;
using Belbedor.Framework.Logging;
using BelbeDor;
using BelbeDor.Common.Data;
using BelbeDor.StructuredAuthoring;
using BelbeDor.TextFragmentation;
using System.ServiceModel;
using BaseObject = BelbeDor.BaseObject;

namespace Belbedor.API.Services
{
	/// <summary>
	/// Service for querying details about structured authoring
	/// </summary>
    [APIService(Address = "StructuredAuthoring", Contract = typeof(IStructuredAuthoring))]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class StructuredAuthoring : ServiceBase, IStructuredAuthoring
    {
		/// <summary>
		/// Logger instance
		/// </summary>
		private static readonly Logger _logger = LoggerManager.GetLogger(typeof(StructuredAuthoring));

		/// <summary>
		/// Creates a new StructuredAuthoring instance
		/// </summary>
		public StructuredAuthoring() : base() {}

		/// <summary>
		/// Gets a structure specified by its Object ID number
		/// </summary>
		/// <param name="structureTemplateId">The structure template ID number</param>
        public Structure GetStructure(int structureTemplateId)
        {
        	ValidateMethodCall(AccessType.Read);
        	try 
        	{
				// A null structure means the template ID does not resolve, reported as an
				// identifier error instead of a null result.
				ObjectStructure structure = StructureFunctions.GetTemplateStructure(structureTemplateId, Library);
				if (structure == null)
				{
					throw new IdentifierException(structureTemplateId);
				}
				return DtoFactory.CreateStructure(structure);
        	} 
        	catch (Exception ex) 
        	{
            	throw WrapException(ex);
        	}
        }

		/// <summary>
		/// Validates topic text against a structure
		/// </summary>
		/// <param name="structureTemplateId">Structure to use in validation</param>
		/// <param name="topicTextXml">Topic text is XML format of param elements</param>
		/// <returns>A StructureValidity value indicating how well the 
		/// topic text matches the text structure</returns>
        public StructureValidity ValidateTopicText(int structureTemplateId, string topicTextXml)
        {
			ValidateMethodCall(AccessType.Read);
			try 
			{
				//Create an in-memory topic with the text
				BelbeDor.Topic topic = new BelbeDor.Topic(Library);
				//Convert string to textblocks
				XMLToTextBlocks converter = new XMLToTextBlocks(Library);
				// The topic exists only in memory; it is built just to run validation and is not
				// saved.
				TextBlocks textBlocks = converter.ConvertToTextBlocks(topicTextXml);
				//Assign the structure and text to the in-memory topic
				topic.BasedOn = structureTemplateId;
				topic.TextBlocks = textBlocks;
				ObjectStructureValidity structureValidity = topic.ValidateStructure();
				// NotApplicable from validation is treated as an unknown structure template and
				// turned into an identifier error.
				if (structureValidity == ObjectStructureValidity.NotApplicable)
				{
					throw new IdentifierException(structureTemplateId);
				}
				return (StructureValidity)structureValidity;
			}
			catch (Exception ex) 
			{
				throw WrapException(ex);
			}
        }

		/// <summary>
		/// Validates the contents of a book against a structure
		/// </summary>
		/// <param name="structureTemplateId">Structure to use in validation</param>
		/// <param name="bookTocEntries">The tree of object IDs representing the
		/// table of contents of a book</param>
		/// <returns>A StructureValidity value indicating how well the 
		/// book matches the text structure</returns>
        public StructureValidity ValidateBookContents(int structureTemplateId, 
			IList<BookTocEntry> bookTocEntries)
        {
			ValidateMethodCall(AccessType.Read);
			try 
			{
				//Create an in-memory book
				BelbeDor.Book book = new BelbeDor.Book(Library);
				//Convert BookTocEntries to CoreTreeNodes
				book.ContentsNodes.Clear();
				FillCoreTreeNodes(bookTocEntries, book.ContentsNodes);
				//Assign the  BookTocEntries to the book
				book.BasedOn = structureTemplateId;
				ObjectStructureValidity structureValidity = book.ValidateStructure();
				if (structureValidity == ObjectStructureValidity.NotApplicable)
				{
					throw new IdentifierException(structureTemplateId);
				}
				return (StructureValidity)structureValidity;
			}
			catch (Exception ex) 
			{
				throw WrapException(ex);
			}
        }

		/// <summary>
		/// Gets the IDs of the release states that are applicable to an object
		/// </summary>
		/// <param name="objectId">The object ID to check</param>
        public IList<int> GetEnforcedReleaseStatesForObject(int objectId)
        {
			ValidateMethodCall(AccessType.Read);
			try 
			{
				ObjectCommon common = GetServiceInstance<ObjectCommon>();
				ObjectBrief ob = common.GetObjectBrief(objectId);
				// The object's own structure is used; the release states come from the template it
				// is based on.
				return GetEnforcedReleaseStatesForStructure(ob.BasedOnId);
			}
			catch (Exception ex) 
			{
				throw WrapException(ex);
			}
		}

		/// <summary>
		/// Gets the IDs of the release states that are applicable to a structure
		/// </summary>
		/// <param name="structureTemplateId">Structure to use in query</param>
        public IList<int> GetEnforcedReleaseStatesForStructure(int structureTemplateId)
        {
        	ValidateMethodCall(AccessType.Read);
        	try 
        	{
        		List<int> enforced = new List<int>();
				ObjectStructure structure = StructureFunctions.GetTemplateStructure(structureTemplateId, Library);
 				if (structure == null)
				{
					throw new IdentifierException(structureTemplateId);
				}
				// The structure's release states are copied into a new list so callers get a list
				// they can change freely.
				foreach (int releaseStateId in structure.ReleaseStates)
				{
					enforced.Add(releaseStateId);
				}
				return enforced;
        	} 
        	catch (Exception ex) 
        	{
            	throw WrapException(ex);
        	}
        }

		/// <summary>
		/// Tests validation of an object againts a structure
		/// </summary>
		/// <param name="objectId">Object to test the validation of</param>
		/// <param name="structureTemplateId">Structure to use in validation</param>
		/// <returns>A StructureValidity value indicating the result of the
		/// test</returns>
        public StructureValidity TestValidateObject(int objectId, int structureTemplateId)
        {
        	ValidateMethodCall(AccessType.Read);
        	try 
        	{
				StructureValidity validity = StructureValidity.NotApplicable;
				BelbeDor.Library lib = Library;
				ObjectCommon common = GetServiceInstance<ObjectCommon>();
				ObjectBrief ob = common.GetObjectBrief(objectId);
				// Only books and topics can carry a structure; every other object type reports
				// NotApplicable without opening the object.
				if (ob.ObjectType == ObjectType.Book || ob.ObjectType == ObjectType.Topic) 
				{
					BaseObject baseObject = Library.ObjectFactory.OpenObject(objectId, 
						BelbeDor.ObjectTypes.ObjectTypeFromIndex((int)ob.ObjectType), true);
					ObjectStructure structure = StructureFunctions.ObjectStructureFromObject(lib, 
						structureTemplateId);
					// When the structure cannot be found, validity stays NotApplicable instead of
					// an error being raised, unlike the other methods here.
					if (structure != null)
					{					
						// BasedOn is changed only on the opened object to run validation; it is
						// not committed here.
						baseObject.BasedOn = structureTemplateId;
						validity = (StructureValidity)baseObject.ValidateStructure();
					}
				} 
				else
				{
					validity = StructureValidity.NotApplicable;
				}
				return validity;
        	} 
        	catch (Exception ex) 
        	{
            	throw WrapException(ex);
        	}
        }

		/// <summary>
		/// Converts a tree of table of contents entries into tree nodes recursively, numbering
		/// siblings from 0 at each level.
		/// </summary>
		private void FillCoreTreeNodes(IList<BookTocEntry> bookTocEntries, 
			TreeNodes coreTreeNodes)
        {
			int sequence = 0;
			foreach (BookTocEntry entry in bookTocEntries)
			{
				TreeNode node = new TreeNode(Library);
				node.ObjectID = entry.ObjectId;
				node.Sequence = sequence;
				if (entry.Children != null && entry.Children.Count > 0) 
				{
					FillCoreTreeNodes(entry.Children, node.ChildNodes);
				}
				// Add takes the sequence by ref and may change it, so the next sibling's number
				// follows whatever Add leaves there.
				coreTreeNodes.Add(node, ref sequence);
				sequence ++;
			}
        }
    }
}
