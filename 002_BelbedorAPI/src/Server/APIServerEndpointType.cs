/*
 * Internal endpoint kinds; Json is 0, and the others follow as 1 to 3.
 */
namespace Belbedor.API.Server
{
    enum APIServerEndpointType
    {
        Json = 0,
        Soap,
        AspNetAjax,
        Tcp
    }
}
