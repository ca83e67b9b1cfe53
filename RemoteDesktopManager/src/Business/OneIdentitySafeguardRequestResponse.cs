/*
 * Immutable result wrapper pairing a success flag with a result of type T and an error message.
 * Values come in through the constructor or through the init accessors in a with expression.
 * Deconstruct lets callers unpack all three at once, for example var (ok, value, error) =
 * response. Record equality compares the three backing fields.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public record OneIdentitySafeguardRequestResponse<T>
    {
        private readonly bool succeeded;

        private readonly T result;

        private readonly string errorMessage;

        public string ErrorMessage { 
            get {
                return this.errorMessage;
            }
            init {
                this.errorMessage = value;
            }
        }

        public T Result { 
            get {
                return this.result;
            }
            init {
                this.result = value;
            }
        }

        public bool Succeeded { 
            get {
                return this.succeeded;
            }
            init {
                this.succeeded = value;
            }
        }

        /// <summary>
        /// No parameterless constructor is declared, so every new instance must be given all three
        /// values.
        /// </summary>
        public OneIdentitySafeguardRequestResponse(bool Succeeded, T Result, string ErrorMessage)
        {
            this.succeeded = Succeeded;
            this.result = Result;
            this.errorMessage = ErrorMessage;
        }

        public void Deconstruct(out bool Succeeded, out T Result, out string ErrorMessage)
        {
            Succeeded = this.Succeeded;
            Result = this.Result;
            ErrorMessage = this.ErrorMessage;
        }
    }
}
