/*
 * Search errors for the platform's search framework: built from an exception it is an Error
 * carrying the exception message, and built from a string it is a Warning.
 */
using System;
using VideoOS.Platform.Search.Errors;

namespace Telvonex.SearchAgents
{
    public class OptimizerSearchError : CustomSearchError
    {
        public OptimizerSearchError(Exception ex)
        {
            this.ErrorType = SearchErrorType.Error;
            this.Message = ex.Message;
        }

        public OptimizerSearchError(string warning)
        {
            this.ErrorType = SearchErrorType.Warning;
            this.Message = warning;
        }
    }
}
