namespace Solnozo.Administrator.Common
{
    /// <summary>
    /// Same layout as ErrorCodes2, but tagged "ERR3" in the 33000 range. Here the generic code is
    /// the lowest number, 33000, and the specific codes count upwards from 33001.
    /// </summary>
    internal sealed class ErrorCodes3
    {
        /// <summary>
        /// Generic error
        /// </summary>
        public const string ERRORCODE3_GENERIC = "[ERR3=33000]";

        /// <summary>
        /// Invalid guid format.
        /// </summary>
        public const string ERRORCODE3_INVALIDGUIDFORMAT = "[ERR3=33001]";

        /// <summary>
        /// Serialization error.
        /// </summary>
        public const string ERRORCODE3_SERIALIZATIONERROR = "[ERR3=33002]";

        /// <summary>
        /// Invalid username/password.
        /// </summary>
        public const string ERRORCODE3_INVALIDUSERNAMEPASSWORD = "[ERR3=33003]";

        /// <summary>
        /// No items were found for the xpath.
        /// </summary>
        public const string ERRORCODE3_NOITEMSFORXPATH = "[ERR3=33004]";

        /// <summary>
        /// No key value was found for the xpath.
        /// </summary>
        public const string ERRORCODE3_NOKEYVALUEFORXPATH = "[ERR3=33005]";

        /// <summary>
        /// The dependent field has a predicate requireing a single dependent value.
        /// </summary>
        public const string ERRORCODE3_MISSINGSINGLEDEPENDENTVALUEFORXPATH = "[ERR3=33006]";

        /// <summary>
        /// The dependent field has a predicate requireing all dependent values.
        /// </summary>
        public const string ERRORCODE3_MISSINGALLDEPENDENTVALUEFORXPATH = "[ERR3=33007]";

        /// <summary>
        /// Blocks creation of this constants-only class.
        /// </summary>
        private ErrorCodes3() {}
    }
}
