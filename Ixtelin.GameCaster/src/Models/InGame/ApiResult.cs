/*
 * Result envelope for an API call: the API name, a success flag, error text and the input
 * parameter. A generic subclass adds a typed payload.
 */
using System.Runtime.Serialization;


namespace Ixtelin.GameCaster.Models.InGame
{
    [DataContract]
    public class ApiResult
    {
        [DataMember]
        public string ApiName { get; set; }

        [DataMember]
        public bool IsOk { get; set; }

        [DataMember]
        public string ErrorMessage { get; set; }

        [DataMember]
        public string InputParameter { get; set; }
    }

    /// <summary>
    /// The generic form adds a typed Result, while the base fields still carry the status.
    /// </summary>
    public class ApiResult<T> : ApiResult
    {
        [DataMember]
        public T Result { get; set; }
    }
}
