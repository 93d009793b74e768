/*
 * An error from a service, made of a cause name and format arguments. The message text is looked
 * up under a key built from the cause, with the arguments passed along. The constructors give
 * zero, one or two arguments, and reading replaces them with whatever array the stream holds.
 */
using ElriVex.Component.Localization;
using ElriVex.Serializer;

namespace ElriVex.Command
{
    public class FServiceError : FObject
    {
        public string cause;
        public object[] args;

        /// <summary>
        /// Errors made on the client carry the response code and text as their args.
        /// </summary>
        public FServiceError(string cause)
        {
            this.cause = cause;
            // An empty array rather than null, so the lookup always receives an argument array.
            args = new object[0];
        }

        public FServiceError(string cause, long code)
        {
            this.cause = cause;
            args = new object[] { code };
        }

        public FServiceError(string cause, long code, string text)
        {
            this.cause = cause;
            args = new object[] { code, text };
        }

        public string GetLocalizedMessage()
        {
            // Example: the cause "Timeout" is looked up under
            // "key.ServiceException.Cause.Timeout", with args passed as the format arguments.
            return LocalizationManager.GetLocalizedValue("key.ServiceException.Cause." + cause, args);
        }

        public void ReadExternal(FInputStream stream)
        {
            cause = stream.ReadUtfString();
            // The args array is read back as a dynamic object and cast to object[], after the
            // cause.
            args = (object[])stream.ReadDynamicObject();
        }

        public void WriteExternal(FOutputStream stream)
        {
            stream.WriteUtfString(cause);
            stream.WriteDynamicObject(args);
        }
    }
}
