using System;
using System.ServiceModel;
using Belbedor.API.Business;
using Belbedor.API.Dto;
using Belbedor.Framework.Logging;
using Belbedor.API.Exceptions;
using Belbedor.API.Server;

namespace Belbedor.API.Services
{
	/// <summary>
	/// This service is responsible for managing books.
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
	[APIService(Address = "Book", Contract = typeof(IBook))]
	public class Book : ServiceBase, IBook
	{
		#region Class members
		private static readonly Logger _logger;
		#endregion

		#region Constructors
		/// <summary>
		/// The static constructor.
		/// </summary>
		static Book()
		{
			_logger = LoggerManager.GetLogger(typeof (Book));
		}

		/// <summary>
		/// The default constructor.
		/// </summary>
		public Book()
		{
		}
		#endregion

		/// <summary>
		/// Gets the book for specified identifier.
		/// </summary>
		/// <param name="objectId">The book identifier.</param>
		/// <returns>Book with specified identifier.</returns>
		/// <exception cref="IdentifierException">Throws when book with specified identifier does not exist or a logic error has occured.</exception>
		/// <exception cref="FaultException{T}">Throws when a logic error has occured.</exception>
		public Belbedor.API.Dto.Book Get(Int32 objectId)
		{
			// Read access is checked before the library is touched.
			ValidateMethodCall(AccessType.ReadOnly);

			try
			{
				BelbeDor.Book coreBook = new BelbeDor.Book(Library, objectId);
				// Permissions depend on the stored folder and state, so the book must be loaded
				// before they can be checked.
				EnsurePermissions(coreBook.FolderID, coreBook.StateID, Permission.Read);
				
				Belbedor.API.Dto.Book dtoBook = DtoFactory.CreateBook(coreBook);

				return dtoBook;

			}
			catch (BelbeDor.ObjectNotExist)
			{
				throw new IdentifierException(objectId);
			}
			catch (System.Exception fex)
			{
				throw WrapException(fex);
			}
		}

		public Belbedor.API.Dto.Book Create(Belbedor.API.Dto.Book book)
		{
			ValidateMethodCall(AccessType.ReadWrite);

			try
			{
				// The ObjectId and Guid supplied by the client must be unused, because the create
				// mapping applies them as the identity of the new book.
				EnsureObjectCreatePermissions(book);

				if (book.ObjectId > 0 && GetServiceInstance<ObjectCommon>().CheckExists(book.ObjectId))
				{
					throw new IdentifierException(book.ObjectId);
				}
				if (!book.Guid.Equals(Guid.Empty) && GetServiceInstance<ObjectCommon>().CheckExistsByGuid(book.Guid))
				{
					throw new IdentifierException(book.Guid);
				}
				
				BelbeDor.Book coreBook = new BelbeDor.Book(Library);
				CoreObjectFactory.SetBookProperties(coreBook, book, true);
				// The template is applied only when it differs, and after the mapping, because
				// IsTemplate has to be set before ApplyTemplate runs.
				if (coreBook.BasedOn != book.BasedOnId)
					coreBook.ApplyTemplate(book.BasedOnId);
				coreBook.Commit();

				// Map response
				Belbedor.API.Dto.Book dtoBook = DtoFactory.CreateBook(coreBook);

				return dtoBook;
			}
			catch (System.Exception fex)
			{
				throw WrapException(fex);
			}
		}

		public void Update(Belbedor.API.Dto.Book book)
		{
			ValidateMethodCall(AccessType.ReadWrite);
			
			try
			{
				// The locker holds the book for the whole load, check, map and commit sequence. It
				// is released on dispose, including when an exception is thrown.
				using (ImplicitObjectLocker locker = new ImplicitObjectLocker(this, book.ObjectId))
				{
					BelbeDor.Book coreBook = new BelbeDor.Book(Library, book.ObjectId);
					EnsurePermissions(coreBook.FolderID, coreBook.StateID, Permission.Write);

					// An update overwrites every mapped field from the DTO, so any field left
					// unset in the DTO is written as a default.
					CoreObjectFactory.SetBookProperties(coreBook, book, false);
					if (coreBook.BasedOn != book.BasedOnId)
						coreBook.ApplyTemplate(book.BasedOnId);
					coreBook.Commit();
				}
			}
			catch (System.Exception fex)
			{
				throw WrapException(fex);
			}
		}
	}
}
