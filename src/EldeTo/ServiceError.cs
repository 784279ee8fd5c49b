/*
 * Carries a failure to service callbacks: a code, a readable message and optional per-key lists of
 * detail strings.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EldeTo
{
    public class ServiceError
    {
        public ServiceErrorCode ErrorCode;
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;
    }
}
