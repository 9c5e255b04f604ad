using System;

namespace NotaManager
{
    /// <summary>
    /// Результат входа
    /// </summary>
    public class LoginResult
    { 
        /// <summary>
        /// Статус
        /// </summary>
        public RequestStatus Status { get; set; }

        /// <summary>
        /// Ошибка
        /// </summary>
        public Exception Exception { get; set; }
    }
}
