/*
 * Exception type that carries only a message.
 */
using System;

namespace Service
{
    public class ServiceException : Exception
    {
        public ServiceException(string message): base(message)
        {
        }
    }
}
