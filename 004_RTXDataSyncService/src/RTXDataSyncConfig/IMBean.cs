namespace RTXDataSyncConfig
{
    /// <summary>
    /// One row of IM_LOG_yyyy; field meanings follow the column names.
    /// </summary>
    internal class IMBean
    {
        public int msgId;
        public string title;
        public string msgType;
        public string sender;
        public string receivers;
        public string content;
        public string sendtime;
    }
}
