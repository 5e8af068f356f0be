namespace Calviren.Platform
{
    /// <summary>
    /// What changes from one use of an activity to the next. Null members are left out.
    /// </summary>
    public struct DynamicActivityData
    {
        public ActivityString? OverrideTitle;
        public ActivityString? OverrideDetails;
        public string ConnectString;
        public string PartyID;
        public int? PartySize;
    }
}
