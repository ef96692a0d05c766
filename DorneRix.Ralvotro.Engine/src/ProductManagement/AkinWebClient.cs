/*
 * The web client ProductUpdate downloads the update files with.
 */
using System.Net;

namespace DorneRix.Ralvotro.Engine.ProductManagement
{
    /// <summary>
    /// Web client for the product's downloads.
    /// </summary>
    public class AkinWebClient : WebClient
    {
    }
}
