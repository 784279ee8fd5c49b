/*
 * Forwards validation requests to the selected validation service. When none is selected, it
 * reports ServiceNotAvailable through the error callback if one was given. Both callbacks default
 * to null, so a caller may omit either of them. ValidationResult carries the transaction id and
 * the item id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace EldeTo.Validation
{
    public class ValidationService : BaseService<IValidationService>
    {
        public static void Validate(Dictionary<string, string> data, Action<ValidationResult> resultCallback = null, Action<ServiceError> errorCallback = null)
        {
            if (Current != null)
            {
                // The callbacks are forwarded as given, even when they are null.
                Current.Validate(data, resultCallback, errorCallback);
            }
            else if (errorCallback != null)
            {
                errorCallback(new ServiceError { ErrorCode = ServiceErrorCode.ServiceNotAvailable, ErrorMessage = "Validation service not selected." });
            }
        }

        public static bool IsValidated(string itemId)
        {
            return false;
        }
    }

    public class ValidationResult
    {
        public string TransactionId;
        public string ItemId;
    }
}
