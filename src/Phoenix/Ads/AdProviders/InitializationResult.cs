/*
 * Immutable value describing how a provider's initialization ended: a result type plus an optional
 * message. WasSuccessful treats SuccessfulWithErrors as success, and that is the test AdManager
 * and AdProviderManager apply.
 */
namespace Phoenix.Ads.AdProviders
{
    public struct InitializationResult
    {

        /// <summary>
        /// Shared instances without a message; as a struct, each property returns a copy.
        /// </summary>
        private static InitializationResult
            successful = new InitializationResult(InitializationResultType.Successful),
            failed = new InitializationResult(InitializationResultType.Failed),
            successfulWithErrors = new InitializationResult(InitializationResultType.SuccessfulWithErrors);

        public InitializationResultType Type { get; private set; }
        public string Message { get; private set; }

        public bool WasSuccessful
        {
            get { return Type == InitializationResultType.Successful || Type == InitializationResultType.SuccessfulWithErrors; }
        }

        /// <summary>
        /// False for null or empty, so results built with the one-argument constructor carry no
        /// message.
        /// </summary>
        public bool HasMessage
        {
            get { return Message != null && Message.Length > 0; }
        }

        public InitializationResult(InitializationResultType resultType) : this(resultType, string.Empty) { }

        /// <summary>
        /// Chaining to this() initializes the struct before its auto-properties are assigned.
        /// </summary>
        public InitializationResult(InitializationResultType resultType, string message) : this()
        {
            Type = resultType;
            Message = message;
        }

        public static InitializationResult Successful
        {
            get { return successful; }
        }

        public static InitializationResult Failed
        {
            get { return failed; }
        }

        public static InitializationResult SuccessfulWithErrors
        {
            get { return successfulWithErrors; }
        }

    }
}
