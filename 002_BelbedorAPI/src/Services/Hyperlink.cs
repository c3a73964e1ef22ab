/*
 * A single shared service instance reads, creates and updates hyperlink objects by mapping between
 * the transfer object and the library's business object. Each call first checks the access type,
 * then the folder and state permissions, and maps through DtoFactory or CoreObjectFactory. Any
 * failure is rethrown through WrapException. Create and Update both set properties before applying
 * a template, and commit only after that. Update holds an implicit lock on the object from loading
 * until commit.
 */
namespace Belbedor.API.Services
{
    using System;
    using System.Linq;

    using System.ServiceModel;

    using Belbedor.API.Dto;
    using Belbedor.API.Server;
    using Belbedor.API.Exceptions;
    using Belbedor.API.Business;

    using Belbedor.Framework.Logging;

    using BelbeDor;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    [APIService(Address = "Hyperlink", Contract = typeof(IHyperlink))]
    public class Hyperlink : ServiceBase, IHyperlink
    {
        private static readonly Logger _logger = LoggerManager.GetLogger(typeof(Hyperlink));

        public Hyperlink()
            : base()
        {
        }

        public Dto.Hyperlink Get(int objectId)
        {
            ValidateMethodCall(AccessType.Read);

            try
            {
                // Loading by id throws ObjectNotExist for an unknown id, which the first catch
                // turns into IdentifierException.
                BelbeDor.HyperLink hyperlinkBo = new BelbeDor.HyperLink(Library, objectId);

                // Permissions are checked after loading because the folder and state come from the
                // stored object.
                EnsurePermissions(hyperlinkBo.FolderID, hyperlinkBo.StateID, Permission.Read);

                return DtoFactory.CreateHyperlink(hyperlinkBo);
            }
            catch (BelbeDor.ObjectNotExist)
            {
                // An exception thrown inside a catch block is not caught by the sibling catch, so
                // this one reaches the caller without going through WrapException.
                throw new IdentifierException(objectId);
            }
            catch (Exception e)
            {
                throw WrapException(e);
            }
        }

        public Dto.Hyperlink Create(Dto.Hyperlink hyperlink)
        {
            ValidateMethodCall(AccessType.Write);

            try
            {
                EnsureObjectCreatePermissions(hyperlink);

                // Ids of 0 or less skip the existence check, as does an empty Guid below. A clash
                // throws IdentifierException, which the catch then passes through WrapException.
                if (hyperlink.ObjectId > 0 && GetServiceInstance<ObjectCommon>().CheckExists(hyperlink.ObjectId))
                    throw new IdentifierException(hyperlink.ObjectId);
                if (hyperlink.Guid != Guid.Empty && GetServiceInstance<ObjectCommon>().CheckExistsByGuid(hyperlink.Guid))
                    throw new IdentifierException(hyperlink.Guid);

                // we need to manage things such as translations so we use
                // the setter method for these types of items.
                BelbeDor.HyperLink hyperlinkBo = new BelbeDor.HyperLink(Library);
                // Create passes true as the last argument, and Update passes false.
                CoreObjectFactory.SetHyperlinkProperties(hyperlinkBo, hyperlink, true);

                // must do this last to be sure.
                if (hyperlinkBo.BasedOn != hyperlink.BasedOnId)
                    hyperlinkBo.ApplyTemplate(hyperlink.BasedOnId);

                hyperlinkBo.Commit();

                return DtoFactory.CreateHyperlink(hyperlinkBo);
            }
            catch (Exception e)
            {
                throw WrapException(e);
            }
        }

        public void Update(Dto.Hyperlink hyperlink)
        {
            ValidateMethodCall(AccessType.Write);

            try
            {
                // The using block releases the lock when it exits, on success or on an exception,
                // before the catch runs.
                using (ImplicitObjectLocker objLocker = new ImplicitObjectLocker(this, hyperlink.ObjectId))
                {
                    BelbeDor.HyperLink hyperlinkBo = new BelbeDor.HyperLink(Library, hyperlink.ObjectId);

                    EnsurePermissions(hyperlinkBo.FolderID, hyperlinkBo.StateID, Permission.Write);

                    // we need to manage things such as translations so we use
                    // the setter method for these types of items.
                    CoreObjectFactory.SetHyperlinkProperties(hyperlinkBo, hyperlink, false);

                    // must do this last to be sure.
                    if (hyperlinkBo.BasedOn != hyperlink.BasedOnId)
                        hyperlinkBo.ApplyTemplate(hyperlink.BasedOnId);

                    hyperlinkBo.Commit();
                }
            }
            catch (Exception e)
            {
                throw WrapException(e);
            }
        }
    }
}
