/*
 * Holds a single boolean, status, that the caller reads after the connection attempt.
 */
namespace DorvoMex.Models
{
    /// <summary>Result of PreparationApiController.configureNVS.</summary>
    public class NVSConnection
    {
        public bool status;
    }
}
