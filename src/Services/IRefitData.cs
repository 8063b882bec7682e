/*
 * Refit builds an HTTP client from this interface, one request per method. Each method returns the
 * raw response, so checking the status and reading the body are left to the caller.
 */
using System.Net.Http;
using System.Threading.Tasks;
using QuanoVio.UserModModals;
using Refit;

namespace QuanoVio
{
    /// <summary>
    /// The server's routes. Rates are asked of APILink, directions of DirectionsAPILink and every
    /// other route of APILinkXPRT.
    /// </summary>
    public interface IRefitData
    {
        [Get("/api/Locations")]
        Task<HttpResponseMessage> GetLocations();

        [Get("/api/News")]
        Task<HttpResponseMessage> GetNews();

        [Get("/api/ContactUs")]
        Task<HttpResponseMessage> GetContactUs();

        /// <summary>
        /// Parameters without a place in the route go to the query string, so GetRates(1.5, 2.5)
        /// requests /api/Rates?lat=1.5&amp;lon=2.5.
        /// </summary>
        [Get("/api/Rates")]
        Task<HttpResponseMessage> GetRates(double lat, double lon);

        [Get("/api/Orders")]
        Task<HttpResponseMessage> GetOrder(string phone, string cnic);

        [Get("/api/Charges")]
        Task<HttpResponseMessage> GetCharges();

        [Get("/api/DDTTRates")]
        Task<HttpResponseMessage> GetDDTTRates();

        [Get("/api/RegisterUser")]
        Task<HttpResponseMessage> GetRegisterUserByPhoneAndCNIC(string phone, string cnic);

        /// <summary>
        /// Here {phone} is filled into the path instead, giving /api/RegisterUser/ followed by the
        /// phone.
        /// </summary>
        [Get("/api/RegisterUser/{phone}")]
        Task<HttpResponseMessage> GetRegisterUserByPhone(string phone);

        [Post("/api/PhoneVerification")]
        Task<HttpResponseMessage> PostPhoneVerification(string phone);

        [Post("/api/PhoneVerification/Code")]
        Task<HttpResponseMessage> PostPhoneVerificationWithCode(string phone, string code);

        /// <summary>
        /// The user object is serialized as the request body, while isUpdate travels in the query
        /// string.
        /// </summary>
        [Post("/api/RegisterUser")]
        Task<HttpResponseMessage> PostRegisterUser([Body] RegisterUser user, bool isUpdate);

        [Post("/api/Order")]
        Task<HttpResponseMessage> PostOrder([Body] OrderUserVM order);

        [Get("/json")]
        Task<HttpResponseMessage> GetDirectionJson(string origin, string destination, string key);
    }
}
