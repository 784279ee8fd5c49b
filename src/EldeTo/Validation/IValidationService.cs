using System;
using System.Collections.Generic;

namespace EldeTo.Validation
{
    public interface IValidationService : IBaseService
    {
        /// <summary>
        /// data carries the fields to check; the result or error comes through its callback.
        /// </summary>
        void Validate(Dictionary<string, string> data, Action<ValidationResult> resultCallback, Action<ServiceError> errorCallback);
    }
}
