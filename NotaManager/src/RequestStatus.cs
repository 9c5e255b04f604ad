namespace NotaManager
{
    /// <summary>
    /// Статус обработки запроса
    /// </summary>
    public enum RequestStatus
    { 
        /// <summary>
        /// Sucessful is 0, so an unset Status in LoginResult reads as success.
        /// </summary>
        Sucessful,

        ConnectionError,

        ServerRefuse,
    }
}
