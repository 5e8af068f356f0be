namespace Calviren.Platform
{
    public struct RequestNetworkTokenParams
    {
        /// <summary>
        /// Names the service the session ticket is for.
        /// </summary>
        public string AuthTicketIdentifier;
    }
}
