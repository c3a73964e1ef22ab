using System.ServiceModel;

namespace Belbedor.Framework.Wcf
{
    public class Helpers
    {
        /// <summary>
        /// Closes a specified Client safely. This means if it has faulted then Abort otherwise Close.
        /// </summary>
        public static void CloseClient(ICommunicationObject client)
        {
            try
            {
                if (client.State != CommunicationState.Faulted)
                {
                    client.Close();
                }
                else
                {
                    client.Abort();
                }
            }
            catch
            {
                client.Abort();
            }
        }
    }
}
