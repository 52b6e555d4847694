/*
 * Serves WCF operations that look up loyalty vouchers, customers, price lists, orders, B2B
 * employees and garment tags in a per-country database, or hand tag and order lookups to
 * DigiFactoryService. Most operations follow the same path. GetAPIKey checks the X_API_KEY header.
 * IsValidateUser or ValidateUser2 then verifies the HS256 bearer token and copies its shop id,
 * country and shop code into instance fields. ManageCountry turns the country into a connection
 * string, and a DataManagerWcfNS bound to it runs the query. Outcomes and exceptions are folded
 * into response, responsefactory or EmployeeSearchResult objects carrying succes, messageToDisplay
 * and an ApiErrorCode value. Because the service runs as a single instance, these fields are
 * shared by all calls and are rewritten by each token check.
 */
using _5NetUtil;
using _5netEntitiesAPI5net;
using Api5Net.ApiCalls;
using Api5Net.ApiCalls.DigitalFactory;
using Api5Net.ApiCalls.DigitalFactory.Models;
using API5net.Models;
using API5net.Properties;
using API5net.Utils;
using FT.ApiSubcription.Model;
using Jose;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Web;
using WcfDataLayer;
using WcfDataLayer.Extensions;
using WcfDataLayer.Model;
using WcfDataLayer.WebModels;

namespace API5net
{
    /// <summary>
    /// Compatibility is Allowed, so the service runs with or without ASP.NET compatibility
    /// depending on hosting. InstanceContextMode.Single makes one object handle every request, so
    /// the fields below keep their values from one call to the next.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class ServiceAPI5net : IAPI5net
    {
        NTLog log;
        /// <summary>
        /// Shop id taken from the token's user claim and kept as text. Operations that scope a
        /// query to the caller's shop parse it with Int32.Parse, so it must hold an integer once a
        /// token has been validated.
        /// </summary>
        string Idshop = string.Empty;
        /// <summary>
        /// Country taken from the token's pays claim. ManageCountry uses it to pick the database
        /// login, and several customer searches compare the first two characters of a customer code
        /// against it.
        /// </summary>
        string CountryShop = string.Empty;
        /// <summary>
        /// Numeric shop code from the token's id claim, passed to the B2B name and code searches.
        /// It is 0 only until the first token has been validated on this instance.
        /// </summary>
        int CodigoShop = 0;
        /// <summary>
        /// Data manager that most operations rebuild with a fresh connection string. GetHousse and
        /// GetMiniTag do not rebuild it and use the instance ValidateUser2 has just bound to the
        /// token's country.
        /// </summary>
        WcfDataLayer.DataManagerWcfNS C_DataManagerCentral;
        static string Token;


        /// <summary>
        /// Configures logging from settings. When CSMaestro is set, the constructor decrypts it
        /// into the static master connection string that DataManagerMaestro.GetLogin needs in
        /// ManageCountry. A decryption failure is swallowed, so the master string is not assigned
        /// and later logins depend on whatever DataManagerMaestro holds by default.
        /// </summary>
        public ServiceAPI5net()
        {
            NTLog.Configure(Settings.Default.PathLog);
            log = new NTLog("API5net");
            log.Debug("START Api5net");
            Encryption encryption = new Encryption();
            if (!string.IsNullOrEmpty(Settings.Default.CSMaestro))
            {
                try
                {
                    string CsMaestro = encryption.Decrypt(Settings.Default.CSMaestro);
                    DataManagerMaestro.ConnectionStringMaestro = CsMaestro;
                    // This runs after the master connection string has been assigned, so a failure
                    // to write this file is swallowed without undoing that assignment.
                    System.IO.File.WriteAllText(@"C:\5Net\logs\log.log", Settings.Default.PathLog);
                }
                catch { }
            }
        }


        /// <summary>
        /// Returns true only when the X_API_KEY header, once trimmed, is exactly equal
        /// (case-sensitive) to the APIKey setting. A missing or empty header gives false. Any
        /// exception goes to the calling operation, whose own catch block turns it into an error
        /// response.
        /// </summary>
        bool GetAPIKey()
        {
            try
            {
                string apiKey = WebOperationContext.Current.IncomingRequest.Headers["X_API_KEY"];
                // Only the presence of the key is logged, never its value.
                log.Debug("APIKey " + (string.IsNullOrEmpty(apiKey) ? "missing" : "present"));
                if (!string.IsNullOrEmpty(apiKey))
                {
                    // Trim is applied to the incoming header only, so surrounding spaces in the
                    // request are tolerated but spaces in the setting are not.
                    if (apiKey.Trim() == Settings.Default.APIKey)
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Checks the bearer token and, as a side effect, loads the shop context the rest of the
        /// call relies on: Idshop, CountryShop, CodigoShop and C_DataManagerCentral bound to the
        /// country's database. Returns false for a missing header, an unknown shop or an expired
        /// token. A bad signature, malformed claims or a failing database call throw instead, and
        /// callers catch them with their generic error code.
        /// </summary>
        bool IsValidateUser()
        {
            try
            {
                string token = WebOperationContext.Current.IncomingRequest.Headers["Authorization"];
                if (!string.IsNullOrEmpty(token))
                {
                    // The scheme word is removed by position. Whenever "Bearer" or "Baerer"
                    // appears anywhere in the header, the first seven characters are dropped, so
                    // "Bearer abc" becomes "abc". A header without either word is decoded as it
                    // stands.
                    if (token.IndexOf("Bearer") >= 0 || token.IndexOf("Baerer") >= 0)
                        token = token.Substring(7, token.Length - 7);
                    log.Debug("token received");

                    // Same key derivation as GetJwtRefresh and GetJwtTemporary, so tokens issued
                    // by those methods verify here.
                    var key = Base64UrlDecode("JWT_SIGNING_KEY_PLACEHOLDER");

                    // Jose.JWT.Decode verifies the HS256 signature with this key and returns the
                    // payload JSON. A token signed with another key or with a different algorithm
                    // throws, and the exception leaves this method.
                    string sJson = Jose.JWT.Decode(token, key, JwsAlgorithm.HS256);
                    log.Debug("decode token " + sJson);
                    TokenObjectUser objToken = JsonConvert.DeserializeObject<TokenObjectUser>(sJson);
                    // exp is stored as a string of seconds, which is how GetJwtRefresh writes it.
                    // int.Parse throws when the claim is absent or non-numeric, so such tokens
                    // never validate.
                    DateTime dtTokenexp = UnixTimeStampToDateTime(int.Parse(objToken.exp));

                    Idshop = objToken.user;
                    log.Debug("date exp token " + dtTokenexp.ToString());
                    log.Debug("id shop " + objToken.user);
                    log.Debug("pays shop " + objToken.pays);
                    CountryShop = objToken.pays;
                    // The id claim must parse as an integer. A token without it, such as one built
                    // by GetJwtTemporary with its pass claim instead, throws here and does not
                    // validate.
                    CodigoShop = Int32.Parse(objToken.id);

                    //recupertion du connString
                    string DBConnectionString = ManageCountry(objToken.pays);

                    // If ManageCountry failed, it returned null, and that null is passed on to
                    // SetConnectionString unchecked.
                    C_DataManagerCentral = new WcfDataLayer.DataManagerWcfNS();
                    C_DataManagerCentral.SetConnectionString(DBConnectionString);

                    // The user claim must parse as an integer shop id. A null result ends
                    // validation with false; the log text treats it as a missing, inactive or
                    // closed shop.
                    WcfDataLayer.pWS_GetShop_By_IDResult objShop = C_DataManagerCentral.GetShop_By_ID(Int32.Parse(Idshop));
                    if (objShop == null)
                    {
                        log.Debug("shop inexistant ou inactif ou fermé");
                        return false;
                    }

                    // Both sides are local times (see UnixTimeStampToDateTime), and the token
                    // passes only while exp is strictly later than now. The shop context fields
                    // above are set even when the token turns out to be expired.
                    if (dtTokenexp.CompareTo(DateTime.Now) > 0 && objShop != null)
                    {
                        return true;
                    } //validé
                    else
                    {
                        // Expiry is only logged here. Returning false makes callers answer with
                        // K901.
                        log.Debug("AccessToken expired : try to delete AccessToken");
                        return false;
                    }
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }



        /// <summary>
        /// Decodes the token and loads the same shop context as IsValidateUser. The difference is
        /// that a missing header or an unknown shop throws instead of returning false. Callers
        /// therefore report those cases through their catch blocks, with the exception text and a
        /// generic code, rather than as K901. Only an expired token returns false.
        /// </summary>
        bool ValidateUser2()
        {
            try
            {
                string token = WebOperationContext.Current.IncomingRequest.Headers["Authorization"];
                if (!string.IsNullOrEmpty(token))
                {
                    if (token.IndexOf("Bearer") >= 0 || token.IndexOf("Baerer") >= 0)
                        token = token.Substring(7, token.Length - 7);
                    log.Debug("token received");

                    var key = Base64UrlDecode("JWT_SIGNING_KEY_PLACEHOLDER");

                    string sJson = Jose.JWT.Decode(token, key, JwsAlgorithm.HS256);
                    log.Debug("token decoded" + sJson);
                    TokenObjectUser objToken = JsonConvert.DeserializeObject<TokenObjectUser>(sJson);
                    DateTime dtTokenexp = UnixTimeStampToDateTime(int.Parse(objToken.exp));

                    Idshop = objToken.user;
                    log.Debug($"id shop:{objToken.user}, date exp token: {dtTokenexp}, pays:{objToken.pays}");
                    CountryShop = objToken.pays;
                    CodigoShop = Int32.Parse(objToken.id);

                    //recupertion du connString
                    string DBConnectionString = ManageCountry(objToken.pays);

                    C_DataManagerCentral = new WcfDataLayer.DataManagerWcfNS();
                    C_DataManagerCentral.SetConnectionString(DBConnectionString);

                    WcfDataLayer.pWS_GetShop_By_IDResult objShop = C_DataManagerCentral.GetShop_By_ID(Int32.Parse(Idshop));

                    if (objShop == null)
                    {
                        log.Debug("shop inexistant ou inactif ou fermé; " + Idshop);
                        // The message text of this exception becomes messageToDisplay in the
                        // caller's catch block.
                        throw new Exception("shop inexistant ou inactif ou fermé");
                    }

                    if (dtTokenexp.CompareTo(DateTime.Now) > 0 && objShop != null)
                    {
                        return true;
                    } //validé
                    else
                    {
                        log.Debug("AccessToken expired : try to delete AccessToken");
                        return false;
                    }
                }
                else
                {
                    log.Debug("Empty string token");
                    throw new Exception("Empty string token");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Builds a database login name and password for a country and asks
        /// DataManagerMaestro.GetLogin for the matching connection string. The Environment setting
        /// selects the scheme. With country "FR", PROD uses login FR_WS with the password for FR.
        /// DEV uses FT_WS, the first letter plus T, and STAG uses FS_WS. Any other environment
        /// ignores the country and uses FT_WS. Any exception is logged and turned into a null
        /// return.
        /// </summary>
        String ManageCountry(String PaysISO, bool enablelog = true)
        {
            try
            {
                string userDBname = Settings.Default.userBDD;
                string userDBpassword = Settings.Default.passwordBDD;

                // Environment names are compared exactly and case-sensitively, so "prod" falls
                // through to the final branch.
                if (Settings.Default.Environment == "PROD")
                {
                    // A null or empty country keeps the userBDD and passwordBDD settings as the
                    // login in PROD, DEV and STAG.
                    if (!string.IsNullOrEmpty(PaysISO))
                    {
                        userDBname = PaysISO + "_WS";
                        userDBpassword = (NTWS.GetPasswordWS_By_Login(PaysISO));
                    }
                }
                else if (Settings.Default.Environment == "DEV")
                {
                    if (!string.IsNullOrEmpty(PaysISO))
                    {
                        // Only the first character of the country is used here, so any two
                        // countries that start with the same letter share one DEV login; the STAG
                        // branch below works the same way.
                        userDBname = PaysISO[0].ToString() + "T" + "_WS";
                        userDBpassword = (NTWS.GetPasswordWS_By_Login(PaysISO[0].ToString() + "T"));
                    }
                }
                else if (Settings.Default.Environment == "STAG")
                {
                    if (!string.IsNullOrEmpty(PaysISO))
                    {
                        userDBname = PaysISO[0].ToString() + "S" + "_WS";
                        userDBpassword = (NTWS.GetPasswordWS_By_Login(PaysISO[0].ToString() + "S"));
                    }
                }
                else
                {
                    // This branch ignores PaysISO entirely, even when it is empty.
                    userDBname = "FT" + "_WS";
                    userDBpassword = (NTWS.GetPasswordWS_By_Login("FT"));
                }

                // healthcheck passes false so that its frequent probes leave these lines out of
                // the log. The password itself is never logged, only whether it is empty.
                if (enablelog)
                {
                    log.Debug("user :" + userDBname);
                    log.Debug("passwordbd :" + (string.IsNullOrEmpty(userDBpassword) ? "empty" : "set"));
                }
                // GetLogin relies on the master connection string assigned in the constructor.
                string ConnString = DataManagerMaestro.GetLogin(userDBname, userDBpassword);
                if (enablelog)
                    log.Debug("ConnString :" + (string.IsNullOrEmpty(ConnString) ? "empty" : "set"));
                return ConnString;
            }
            catch (Exception ex)
            {
                log.TraceException(ex);
                // Callers pass this null on to SetConnectionString without checking it.
                return null;
            }
        }

        /// <summary>
        /// The epoch is created with DateTimeKind.Local, so ToLocalTime leaves it unchanged, and
        /// the result counts exp seconds from local midnight of the epoch date. This matches
        /// ToUnixTime, which subtracts the epoch from DateTime.Now with no zone conversion, so
        /// tokens issued by this class round-trip to the same local time.
        /// </summary>
        private DateTime UnixTimeStampToDateTime(int unixTimeStamp)
        {
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Local);
            dt = dt.AddSeconds(unixTimeStamp).ToLocalTime();
            return dt;
        }


        /// <summary>
        /// Adds privilege vouchers for a card after the key and token checks. shopCode,
        /// ticketNumber and ticketSerie must be integer text; a parse failure reaches the catch
        /// block and is reported as K909 with the exception message. On success nothing here sets
        /// succes, so the caller receives the response as it was constructed.
        /// </summary>
        public response privilegeMaxima_addVouchers(string cardNumber, string shopCode, string ticketNumber, string ticketSerie, string idCliente)
        {
            log.TraceMethod();
            var res = new response();
            try
            {
                // The API key is checked before the token, so a request missing both is reported
                // as K900.
                if (!GetAPIKey())
                {
                    res.succes = false;
                    res.messageToDisplay = "API KEY not found";
                    res.errorCode = (int)ApiErrorCode.K900_No_token_found;
                }
                else if (IsValidateUser())
                {
                    //recupertion du connString
                    string DBConnectionString = ManageCountry(CountryShop);
                    // CountryShop was set by the token check just before, so this is the same
                    // country database the shop was validated against.
                    C_DataManagerCentral = new WcfDataLayer.DataManagerWcfNS();
                    C_DataManagerCentral.SetConnectionString(DBConnectionString);

                    C_DataManagerCentral.AddVouchers(cardNumber, Int32.Parse(shopCode), Int32.Parse(ticketNumber), Int32.Parse(ticketSerie), idCliente);

                }
                else
                {
                    log.Debug("Token Expiré");
                    res.succes = false;
                    res.messageToDisplay = "Token Expiré";
                    res.errorCode = (int)ApiErrorCode.K901_Expired_token;
                }

            }
            catch (Exception ex)
            {
                log.TraceException(ex);
                res.succes = false;
                res.messageToDisplay = ex.Message;
                res.errorCode = (int)ApiErrorCode.K909_Unknow_error;
            }

            return res;
        }

        /// <summary>
        /// Reads a card's vouchers and maps each one to BonsPrivilegeInfos. Amount, ValueDate and
        /// CreatedDate are read through .Value, so a voucher with any of them null throws
        /// InvalidOperationException and the whole call reports K909. UsedDate stays nullable. A
        /// null or empty list leaves res.vouchers unset rather than empty.
        /// </summary>
        public response privilegeMaxima_getVouchers(string cardNumber, string shopCode)
        {
            log.TraceMethod();
            var res = new response();
            try
            {
                if (!GetAPIKey())
                {
                    res.succes = false;
                    res.messageToDisplay = "API KEY not found";
                    res.errorCode = (int)ApiErrorCode.K900_No_token_found;
                }
                else if (IsValidateUser())
                {
                    //recupertion du connString
                    string DBConnectionString = ManageCountry(CountryShop);
                    C_DataManagerCentral = new WcfDataLayer.DataManagerWcfNS();
                    C_DataManagerCentral.SetConnectionString(DBConnectionString);

                    List<BonsPrivilege> vouchers = C_DataManagerCentral.GetVouchers(cardNumber);

                    if (vouchers != null && vouchers.Count > 0)
                    {
                        res.vouchers = new List<BonsPrivilegeInfos>();

                        foreach (var v in vouchers)
                        {
                            res.vouchers.Add(new BonsPrivilegeInfos()
                            {
                                Amount = v.bpr_Amount.Value,
                                ValueDate = v.bpr_ValueDate.Value,
                                VoucherKey = v.bpr_Key,
                                UsedDate = v.bpr_UsedDate,
                                CreationDate = v.bpr_CreatedDate.Value
                            });
                        }
                    }

                }
                else
                {
                    log.Debug("Token Expiré");
                    res.succes = false;
                    res.messageToDisplay = "Token Expiré";
                    res.errorCode = (int)ApiErrorCode.K901_Expired_token;
                }

            }
            catch (Exception ex)
            {
                log.TraceException(ex);
                res.succes = false;
                res.messageToDisplay = ex.Message;
                res.errorCode = (int)ApiErrorCode.K909_Unknow_error;
            }

            return res;
        }

        /// <summary>
        /// Marks a voucher as consumed for a shop ticket. voucherKey is parsed as a long and the
        /// other ids as ints. The consumption time is the server's local clock at the moment of the
        /// call.
        /// </summary>
        public response privilegeMaxima_comsumeVoucher(string voucherKey, string shopCode, string ticketNumber, string ticketSerie)
        {
            log.TraceMethod();
            var res = new response();
            try
            {
                if (!GetAPIKey())
                {
                    res.succes = false;
                    res.messageToDisplay = "API KEY not found";
                    res.errorCode = (int)ApiErrorCode.K900_No_token_found;
                }
                else if (IsValidateUser())
                {
                    //recupertion du connString
                    string DBConnectionString = ManageCountry(CountryShop);
                    C_DataManagerCentral = new WcfDataLayer.DataManagerWcfNS();
                    C_DataManagerCentral.SetConnectionString(DBConnectionString);

                    // The parses run left to right, so a bad voucherKey fails before any other
                    // argument is read.
                    C_DataManagerCentral.ConsumeVoucher(long.Parse(voucherKey), Int32.Parse(shopCode), Int32.Parse(ticketNumber), Int32.Parse(ticketSerie), DateTime.Now);

                }
                else
                {
                    log.Debug("Token Expiré");
                    res.succes = false;
                    res.messageToDisplay = "Token Expiré";
                    res.errorCode = (int)ApiErrorCode.K901_Expired_token;
                }

            }
            catch (Exception ex)
            {
                log.TraceException(ex);
                res.succes = false;
                res.messageToDisplay = ex.Message;
                res.errorCode = (int)ApiErrorCode.K909_Unknow_error;
            }

            return res;
        }

        /// <summary>
        /// Fetches a client's RFM data for a shop; both codes must be integer text. The early
        /// return after the lookup means the final return is reached only by the API-key,
        /// expired-token and exception paths.
        /// </summary>
        public response getclientrfm(string clientCode, string shopCode)
        {
            log.TraceMethod();
            var res = new response();
            try
            {
                if (!GetAPIKey())
                {
                    res.succes = false;
                    res.messageToDisplay = "API KEY not found";
                    res.errorCode = (int)ApiErrorCode.K900_No_token_found;
                }
                else if (IsValidateUser())
                {
                    //recupertion du connString
                    string DBConnectionString = ManageCountry(CountryShop);
                    C_DataManagerCentral = new WcfDataLayer.DataManagerWcfNS();
                    C_DataManagerCentral.SetConnectionString(DBConnectionString);

                    res.rfm = C_DataManagerCentral.GetClientRFM(Int32.Parse(clientCode), Int32.Parse(shopCode));

                    return res;

                }
                else
                {
                    log.Debug("Token Expiré");
                    res.succes = false;
                    res.messageToDisplay = "Token Expiré";
                    res.errorCode = (int)ApiErrorCode.K901_Expired_token;
                }

            }
            catch (Exception ex)
            {
                log.TraceException(ex);
                res.succes = false;
                res.messageToDisplay = ex.Message;
                res.errorCode = (int)ApiErrorCode.K909_Unknow_error;
            }

            return res;
        }

        /// <summary>
        /// Looks up RFM data by privilege card number rather than by client code.
        /// </summary>
        public response getclientrfmfromprivcard(string cardCode)
        {
            log.TraceMethod();
            var res = new response();
            try
            {
                if (!GetAPIKey())
                {
                    res.succes = false;
                    res.messageToDisplay = "API KEY not found";
                    res.errorCode = (int)ApiErrorCode.K900_No_token_found;
                }
                else if (IsValidateUser())
                {
                    //recupertion du connString
                    string DBConnectionString = ManageCountry(CountryShop);
                    C_DataManagerCentral = new WcfDataLayer.DataManagerWcfNS();
                    C_DataManagerCentral.SetConnectionString(DBConnectionString);

                    // The card code gets a "/" prefix, the same prefix customer_profile adds when
                    // it first tries a privilege card lookup.
                    res.rfm = C_DataManagerCentral.GetClientRFMFromPrivCard("/" + cardCode);

                    return res;

                }
                else
                {
                    log.Debug("Token Expiré");
                    res.succes = false;
                    res.messageToDisplay = "Token Expiré";
                    res.errorCode = (int)ApiErrorCode.K901_Expired_token;
                }

            }
            catch (Exception ex)
            {
                log.TraceException(ex);
                res.succes = false;
                res.messageToDisplay = ex.Message;
                res.errorCode = (int)ApiErrorCode.K909_Unknow_error;
            }

            return res;
        }

        /// <summary>
        /// Returns a trial card number for the given shop, which must be integer text. On success
        /// only trialcardnumber is filled in; succes is not set here.
        /// </summary>
        public response gettrialcardnumber(string shopCode)
        {
            log.TraceMethod();
            var res = new response();
            try
            {
                if (!GetAPIKey())
                {
                    res.succes = false;
                    res.messageToDisplay = "API KEY not found";
                    res.errorCode = (int)ApiErrorCode.K900_No_token_found;
                }
                else if (IsValidateUser())
                {
                    //recupertion du connString
                    string DBConnectionString = ManageCountry(CountryShop);
                    C_DataManagerCentral = new WcfDataLayer.DataManagerWcfNS();
                    C_DataManagerCentral.SetConnectionString(DBConnectionString);

                    res.trialcardnumber = C_DataManagerCentral.GetTrialCardNumber(Int32.Parse(shopCode));

                }
                else
                {
                    log.Debug("Token Expiré");
                    res.succes = false;
                    res.messageToDisplay = "Token Expiré";
                    res.errorCode = (int)ApiErrorCode.K901_Expired_token;
                }

            }
            catch (Exception ex)
            {
                log.TraceException(ex);
                res.succes = false;
                res.messageToDisplay = ex.Message;
                res.errorCode = (int)ApiErrorCode.K909_Unknow_error;
            }

            return res;
        }

        /// <summary>
        /// Turns base64url text into standard base64 and decodes it. It swaps '-' for '+' and '_'
        /// for '/', then pads to a multiple of four. A 6-character input has remainder 2 and gets
        /// "==" to reach 8; a 7-character input gets "=". Remainder 1 cannot come from valid
        /// base64, so it throws.
        /// </summary>
        byte[] Base64UrlDecode(string arg)
        {
            string s = arg;
            s = s.Replace('-', '+');
            s = s.Replace('_', '/');
            switch (s.Length % 4)
            {
                case 0: break;
                case 2: s += "=="; break;
                case 3: s += "="; break;
                default:
                    throw new Exception("Illegal base64url string!");
            }
            var byteArray = Convert.FromBase64String(s);
            return byteArray;
        }

        /// <summary>
        /// Seconds between the given time and the 1970 epoch, with no time-zone conversion. Callers
        /// pass DateTime.Now, so the count is of local time. The Int32 cast drops fractional
        /// seconds before the value is widened back to long.
        /// </summary>
        long ToUnixTime(DateTime dateTime)
        {
            return (Int32)(dateTime.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
        }

        /// <summary>
        /// The expireToken setting is in minutes. With expireToken at 60, exp lands 3600 seconds
        /// after the matching iat.
        /// </summary>
        long ToExpUnixTime(DateTime dateTime)
        {
            return (Int32)(dateTime.AddMinutes(Settings.Default.expireToken).Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
        }

        /// <summary>
        /// Expiry one calendar year after the given time.
        /// </summary>
        long ToExpUnixTimeRefresh(DateTime dateTime)
        {
            return (Int32)(dateTime.AddYears(1).Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
        }

        /// <summary>
        /// Expiry five minutes after the given time, so exp is iat plus 300 seconds.
        /// </summary>
        long ToExpUnixTimeTemporary(DateTime dateTime)
        {
            return (Int32)(dateTime.AddMinutes(5).Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
        }

        /// <summary>
        /// Issues a one-year token with the user, id and pays claims that IsValidateUser and
        /// ValidateUser2 read back into Idshop, CodigoShop and CountryShop. exp and iat are written
        /// as strings, which is the form those methods parse with int.Parse.
        /// </summary>
        public string GetJwtRefresh(string user, string id, string pays)  //WebToken
        {
            var key = Base64UrlDecode("JWT_SIGNING_KEY_PLACEHOLDER");
            DateTime now = DateTime.Now;
            Dictionary<String, Object> payload = new Dictionary<String, Object>{
                    { "user", user },
                    { "id", id },
                    { "pays", pays },
                    { "exp", ToExpUnixTimeRefresh(now).ToString() },
                    { "iat", ToUnixTime(now).ToString() }
                };
            string token = JWT.Encode(payload, key, JwsAlgorithm.HS256);
            return token;
        }

        /// <summary>
        /// Issues a five-minute token carrying a pass claim in place of id. It is signed with the
        /// same key as GetJwtRefresh, but it has no id claim.
        /// </summary>
        public string GetJwtTemporary(string user, string PinCode, string pays)  //WebToken
        {
            var key = Base64UrlDecode("JWT_SIGNING_KEY_PLACEHOLDER");
            DateTime now = DateTime.Now;
            Dictionary<String, Object> payload = new Dictionary<String, Object>{
                    { "user", user },
                    { "pass", PinCode },
                    { "pays", pays },
                    { "exp", ToExpUnixTimeTemporary(now).ToString() },
                    { "iat", ToUnixTime(now).ToString() }
                };
            string token = JWT.Encode(payload, key, JwsAlgorithm.HS256);
            return token;
        }

        /// <summary>
        /// Searches the caller's shop for customers by phone number, passing an empty name to the
        /// shared name-or-phone query. Each match is reduced to a CustomerLight with names, shop
        /// and id. An empty result reports K902. Exceptions, including a null result reaching
        /// Count, report K909.
        /// </summary>
        public response phonenumber_search(string phonenumber)
        {
            log.TraceMethod();
            response res = new response();
            res.succes = true;
            res.errorCode = 0;

            List<customerprofil> cus = null;

            try
            {
                if (!GetAPIKey())
                {
                    res.succes = false;
                    res.messageToDisplay = "API KEY not found";
                    res.errorCode = (int)ApiErrorCode.K900_No_token_found;
                }
                else if (IsValidateUser())
                {
                    log.Debug("phone number : " + phonenumber);
                    //recupertion du connString
                    string DBConnectionString = ManageCountry(CountryShop);
                    C_DataManagerCentral = new WcfDataLayer.DataManagerWcfNS();
                    C_DataManagerCentral.SetConnectionString(DBConnectionString);

                    log.Debug("customer by  phone ");

                    // The search is scoped to the shop id from the token, so the same number can
                    // give different results for different shops.
                    cus = C_DataManagerCentral.GetCustomerByNameOrPhoneClientForAPI("", phonenumber, Int32.Parse(Idshop), log);

                    if (cus.Count() > 0)
                    {
                        res.customerlistLight = new List<CustomerLight>();
                        foreach (var c in cus)
                        {
                            res.customerlistLight.Add(new CustomerLight()
                            {
                                Firstname = c.firstname,
                                Lastname = c.lastname,
                                ShopName = c.shopName,
                                ShopId = c.shopId,
                                CustomerId = c.id
                            });
                            log.Debug("nbre customer OK :" + cus.Count().ToString());
                        }
                        return res;
                    }
                    else
                    {
                        res.succes = false;
                        res.messageToDisplay = "customer not exist";
                        res.errorCode = (int)ApiErrorCode.K902_Customer_not_exist;
                    }
                }
                else
                {
                    log.Debug("Token Expiré");
                    res.succes = false;
                    res.messageToDisplay = "Token Expiré";
                    res.errorCode = (int)ApiErrorCode.K901_Expired_token;
                }

            }
            catch (Exception ex)
            {
                log.TraceException(ex);
                res.succes = false;
                res.messageToDisplay = ex.Message;
                res.errorCode = (int)ApiErrorCode.K909_Unknow_error;
            }

            return res;
        }

        /// <summary>
        /// Resolves one customer code to a profile by trying several formats in order. Later
        /// matches overwrite earlier ones. Privilege card: the code has more than 4 characters,
        /// does not start with '[', has no '_' at index 4 and no '0' at index 2; it is tried as
        /// "/code" and then "#code". Shop_client form: '_' at index 4. Employee card: contains '['.
        /// Uniform: '0' at index 2 and the first two characters equal CountryShop. Anything else
        /// also runs a name-or-phone search. A single customer wins over the list.
        /// </summary>
        public response customer_profile(string customer)
        {
            log.TraceMethod();
            response res = new response();
            res.succes = true;
            res.errorCode = 0;
            customerprofil cus = null;

            List<customerprofil> cus_ = null;
            try
            {
                if (!GetAPIKey())
                {
                    res.succes = false;
                    res.messageToDisplay = "API KEY not found";
                    res.errorCode = (int)ApiErrorCode.K900_No_token_found;
                    log.Debug("customer; " + customer);
                }
                else if (IsValidateUser())
                {
                    log.Debug("customer " + customer);
                    //recupertion du connString
                    string DBConnectionString = ManageCountry(CountryShop);
                    C_DataManagerCentral = new WcfDataLayer.DataManagerWcfNS();
                    C_DataManagerCentral.SetConnectionString(DBConnectionString);


                    // The first two lookups read index 4, so codes of 4 characters or fewer skip
                    // this block and can only match the later branches.
                    if (customer.Length > 4)
                    {
                        // Example: "0612345678" has '1' at index 2 and '2' at index 4, so it is
                        // first tried as privilege card "/0612345678". It then also reaches the
                        // phone search below.
                        if (customer.Left(1) != "[" && customer.Substring(4, 1) != "_" && customer.Substring(2, 1) != "0")
                        {
                            log.Debug("customer privilege : " + customer);
                            // The "#" form is tried only when the "/" form finds nothing.
                            cus = C_DataManagerCentral.GetCustomerByNumClientForAPI("/" + customer, Int32.Parse(Idshop), log);
                            if (cus == null)
                                cus = C_DataManagerCentral.GetCustomerByNumClientForAPI("#" + customer, Int32.Parse(Idshop), log);
                        }

                        if (customer.Substring(4, 1) == "_")
                        {
                            // Example: "0042_1234" splits into "0042" and "1234". The last part is
                            // passed as client code 1234 and the first as shop code 42, alongside
                            // the caller's shop. Extra underscores are ignored because only the
                            // first and last parts are used.
                            var cusArray = customer.Split('_').ToList();
                            log.Debug("customer APP B2C ");
                            cus = C_DataManagerCentral.GetCustomerByCodeCliAndCodeShopForAPI(Int32.Parse(cusArray.Last()), Int32.Parse(cusArray.First()), Int32.Parse(Idshop));
                            if (cus != null)
                            {
                                // A match without an app B2C code is treated as not found.
                                if (string.IsNullOrEmpty(cus.appB2C_code))
                                {
                                    log.Debug("appB2C_code NULL =>  ocustomer = null");
                                    cus = null;
                                }
                            }
                        }
                        if (cus != null)
                        {
                            // The anonymous placeholder name stops the search at once with K999,
                            // before the employee, uniform or name branches run.
                            if (cus.lastname == "#ANONYM#")
                            {
                                res.succes = false;
                                res.messageToDisplay = "customer anonym";
                                res.errorCode = (int)ApiErrorCode.K999_Customer_Anonym;
                                return res;
                            }
                        }
                    }

                    // A '[' anywhere in the code triggers the employee card lookup. If that lookup
                    // fails, K902 is written into res but the method carries on, so the later
                    // branches still run and can still return a customer.
                    if (customer.IndexOf("[") >= 0)
                    {
                        try
                        {
                            log.Debug("B2B employee ");
                            cus = C_DataManagerCentral.GetEmployeeB2BByCardNumberAllStateForAPI(customer, false);
                        }
                        catch (Exception ex)
                        {
                            log.TraceException(ex);
                            res.succes = false;
                            res.messageToDisplay = "customer not exist";
                            res.errorCode = (int)ApiErrorCode.K902_Customer_not_exist;
                        }



                    }

                    // Substring(2, 1) needs at least three characters, so a shorter code throws
                    // and is reported as K909. The country test is case-sensitive here, while
                    // B2BFactory's card test upper-cases both sides. Example with CountryShop
                    // "FR": "FR012345" is looked up as uniform "#FR012345".
                    if (customer.Substring(2, 1) == "0" && customer.Substring(0, 2) == CountryShop)
                    {
                        log.Debug("B2B uniforme ");
                        try
                        {
                            cus = C_DataManagerCentral.GetEmployeeB2BByUniformeAllStateForAPI("#" + customer, false);
                        }
                        catch (Exception ex)
                        {
                            log.TraceException(ex);
                            res.succes = false;
                            res.messageToDisplay = "customer not exist";
                            res.errorCode = (int)ApiErrorCode.K902_Customer_not_exist;
                        }
                    }
                    else
                    {
                        log.Debug("customer by name or phone ");
                        string sname = "";
                        string sphone = "";
                        int phone = 0;
                        // Text that parses as an Int32 is sent as a phone number, otherwise as a
                        // name. Example: "0612345678" parses to 612345678, so the leading zero is
                        // dropped and "612345678" is searched. A 10-digit value above 2147483647
                        // fails to parse and is searched as a name.
                        if (Int32.TryParse(customer, out phone))
                            sphone = phone.ToString();
                        else
                            sname = customer;
                        cus_ = C_DataManagerCentral.GetCustomerByNameOrPhoneClientForAPI(sname, sphone, Int32.Parse(Idshop), log);
                    }

                    // The single-customer result is checked first, so a name-or-phone list found
                    // in the same call is ignored whenever cus is set.
                    if (cus != null)
                    {
                        res.customer = cus;
                        log.Debug("customer OK ");
                        // The subscription count is logged only when the profile has a card.
                        if (cus.card != null)
                            log.Debug("Qty Abos " + cus.subcriptions.Count().ToString());

                        return res;
                    }
                    else
                    {
                        if (cus_.Count() > 0)
                        {
                            res.customerlist = cus_;
                            log.Debug("nbre customer OK :" + cus_.Count().ToString());
                            return res;
                        }
                        else
                        {
                            res.succes = false;
                            res.messageToDisplay = "customer not exist";
                            res.errorCode = (int)ApiErrorCode.K902_Customer_not_exist;
                        }

                    }
                }
                else
                {
                    log.Debug("Token Expiré");
                    res.succes = false;
                    res.messageToDisplay = "Token Expiré";
                    res.errorCode = (int)ApiErrorCode.K901_Expired_token;
                }

            }
            catch (Exception ex)
            {
                log.TraceException(ex);
                res.succes = false;
                res.messageToDisplay = ex.Message;
                res.errorCode = (int)ApiErrorCode.K909_Unknow_error;
            }

            return res;
        }

        /// <summary>
        /// Resolves only the shop_client form, with '_' at index 4, as in customer_profile, but
        /// without its app B2C code or anonymous checks. Any other code, or a lookup that finds
        /// nothing, returns the response with succes still true and no customer.
        /// </summary>
        public response customer_getcustomer(string customer)
        {
            log.TraceMethod();
            response res = new response();
            res.succes = true;
            res.errorCode = 0;
            customerprofil cus = null;

            try
            {
                if (!GetAPIKey())
                {
                    res.succes = false;
                    res.messageToDisplay = "API KEY not found";
                    res.errorCode = (int)ApiErrorCode.K900_No_token_found;
                }
                else if (IsValidateUser())
                {
                    log.Debug("customer " + customer);
                    //recupertion du connString
                    string DBConnectionString = ManageCountry(CountryShop);
                    C_DataManagerCentral = new WcfDataLayer.DataManagerWcfNS();
                    C_DataManagerCentral.SetConnectionString(DBConnectionString);


                    if (customer.Length > 4)
                    {
                        if (customer.Substring(4, 1) == "_")
                        {
                            var cusArray = customer.Split('_').ToList();
                            log.Debug("customer APP B2C ");
                            cus = C_DataManagerCentral.GetCustomerByCodeCliAndCodeShopForAPI(Int32.Parse(cusArray.Last()), Int32.Parse(cusArray.First()), Int32.Parse(Idshop));
                        }
                    }

                    if (cus != null)
                    {
                        res.customer = cus;
                        log.Debug("customer OK ");
                        if (cus.card != null)
                            log.Debug("Qty Abos " + cus.subcriptions.Count().ToString());

                        return res;
                    }
                }
                else
                {
                    log.Debug("Token Expiré");
                    res.succes = false;
                    res.messageToDisplay = "Token Expiré";
                    res.errorCode = (int)ApiErrorCode.K901_Expired_token;
                }

            }
            catch (Exception ex)
            {
                log.TraceException(ex);
                res.succes = false;
                res.messageToDisplay = ex.Message;
                res.errorCode = (int)ApiErrorCode.K909_Unknow_error;
            }

            return res;
        }

        /// <summary>
        /// Returns the price list rows for a numeric id. A null result reports K904. Any exception,
        /// a non-numeric id included, reports K903 rather than K909.
        /// </summary>
        public response pricelist(string id)
        {
            log.TraceMethod();
            response res = new response();
            res.succes = true;
            res.errorCode = 0;
            List<pricelist> lispricelist = null;

            try
            {
                if (!GetAPIKey())
                {
                    res.succes = false;
                    res.messageToDisplay = "API KEY not found";
                    res.errorCode = (int)ApiErrorCode.K900_No_token_found;
                }
                else if (IsValidateUser())
                {
                    log.Debug("id " + id);
                    //recupertion du connString
                    string DBConnectionString = ManageCountry(CountryShop);
                    C_DataManagerCentral = new WcfDataLayer.DataManagerWcfNS();
                    C_DataManagerCentral.SetConnectionString(DBConnectionString);


                    lispricelist = C_DataManagerCentral.getTabelaPrecoServicoByID(Int32.Parse(id));

                    if (lispricelist != null)
                    {
                        res.pricelist = lispricelist;
                        log.Debug("listedeprix OK ");
                        return res;
                    }
                    else
                    {
                        log.Debug("listedeprix NotFound ");
                        res.succes = false;
                        res.messageToDisplay = "pricelist not exist";
                        res.errorCode = (int)ApiErrorCode.K904_Pricelist_not_exist;
                    }
                }
                else
                {
                    log.Debug("Token Expiré");
                    res.succes = false;
                    res.messageToDisplay = "Token Expiré";
                    res.errorCode = (int)ApiErrorCode.K901_Expired_token;
                }

            }
            catch (Exception ex)
            {
                log.TraceException(ex);
                res.succes = false;
                res.messageToDisplay = ex.Message;
                res.errorCode = (int)ApiErrorCode.K903_Pricelist_search_error;
            }

            return res;
        }

        /// <summary>
        /// Probes the database without an API key or token. It connects to the FR database with
        /// logging turned off and looks up one fixed external shop code. A found shop returns a new
        /// response with succes true. A missing shop throws WebFaultException 500, which the catch
        /// rethrows so the HTTP status shows the failure. Only WebFaultException is caught here, so
        /// database errors propagate as they are. The probe also replaces the shared
        /// C_DataManagerCentral.
        /// </summary>
        public response healthcheck()
        {
            var response = new response();
            response.succes = true;
            response.errorCode = 0;
            try
            {
                string DBConnectionString = ManageCountry("FR",false);
                C_DataManagerCentral = new WcfDataLayer.DataManagerWcfNS();
                C_DataManagerCentral.SetConnectionString(DBConnectionString);

                Loja shop = C_DataManagerCentral.GetShopByShopCodeExterne("FR1307");
                if (shop != null)
                {
                    response.succes = true;
                    return new response { succes = true };
                }
                else
                {
                    response.succes = false;
                    throw new WebFaultException(System.Net.HttpStatusCode.InternalServerError);
                }
            }
            catch (WebFaultException ex)
            {
                if (ex.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    throw;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Lists the caller shop's orders returned by GetOrdersStatus1ByShop. Each order is wrapped
        /// with its detail lines, read from the order itself, and its covers, fetched by a separate
        /// query per order. A null result reports "not order found" with code K904. Exceptions
        /// report K903.
        /// </summary>
        public responsefactory OrdersFactory()
        {
            log.TraceMethod();
            responsefactory res = new responsefactory();
            res.succes = true;
            res.errorCode = 0;
            res.orderlist = new List<orderfactory>();
            try
            {
                if (!GetAPIKey())
                {
                    res.succes = false;
                    res.messageToDisplay = "API KEY not found";
                    res.errorCode = (int)ApiErrorCode.K900_No_token_found;
                }
                else if (IsValidateUser())
                {
                    log.Debug("shopid " + Idshop);
                    //recupertion du connString
                    string DBConnectionString = ManageCountry(CountryShop);
                    C_DataManagerCentral = new WcfDataLayer.DataManagerWcfNS();
                    C_DataManagerCentral.SetConnectionString(DBConnectionString);


                    var orders = C_DataManagerCentral.GetOrdersStatus1ByShop(Int32.Parse(Idshop));

                    if (orders != null)
                    {
                        log.Debug("nbre de commandes : " + orders.Count().ToString());
                        foreach (var v in orders)
                        {
                            var orderf = new orderfactory();
                            orderf.order = v;

                            // This runs one extra query for each order in the list, so the cost
                            // grows with the number of orders.
                            var ordercover = C_DataManagerCentral.GetOrderCoversByOrderID(v.ord_ID);

                            orderf.orderdetail = v.OrdersDetails.ToList();
                            orderf.ordercover = ordercover.ToList();

                            res.orderlist.Add(orderf);
                        }
                        return res;
                    }
                    else
                    {
                        log.Debug("order NotFound ");
                        res.succes = false;
                        res.messageToDisplay = "not order found";
                        res.errorCode = (int)ApiErrorCode.K904_Pricelist_not_exist;
                    }
                }
                else
                {
                    log.Debug("Token Expiré");
                    res.succes = false;
                    res.messageToDisplay = "Token Expired";
                    res.errorCode = (int)ApiErrorCode.K901_Expired_token;
                }

            }
            catch (Exception ex)
            {
                log.TraceException(ex);
                res.succes = false;
                res.messageToDisplay = ex.Message;
                res.errorCode = (int)ApiErrorCode.K903_Pricelist_search_error;
            }

            return res;
        }


        /// <summary>
        /// Resolves a garment cover code to its order through DigiFactoryService before touching
        /// the database. Error 0 means the remote call found the order. The order is then loaded
        /// locally with its details and covers and returned as a one-element list. Any other error
        /// value is mapped to an ApiErrorCode by ApiErrorHelper and returned with the remote
        /// message.
        /// </summary>
        public responsefactory OrderTag(string housse)
        {
            var res = new responsefactory();
            try
            {
                if (!GetAPIKey())
                {
                    res.succes = false;
                    res.messageToDisplay = "API KEY not found";
                    res.errorCode = (int)ApiErrorCode.K900_No_token_found;
                }
                else if (IsValidateUser())
                {
                    log.Debug($"shopid: {Idshop}, housse {housse} ");

                    var result = DigiFactoryService.GetOrderTag(housse);

                    if (result.error == 0)
                    {
                        res.succes = true;
                        //recupertion du connString
                        string DBConnectionString = ManageCountry(CountryShop);
                        C_DataManagerCentral = new WcfDataLayer.DataManagerWcfNS();
                        C_DataManagerCentral.SetConnectionString(DBConnectionString);

                        // orderId is nullable. If the remote call reports success without an id,
                        // .Value throws and the call reports K903.
                        var order = C_DataManagerCentral.GetOrderById(result.orderId.Value);

                        res.orderlist = new List<orderfactory>();
                        var orderf = new orderfactory();
                        orderf.order = order;
                        orderf.orderdetail = order.OrdersDetails.ToList();
                        orderf.ordercover = order.Orders_Covers.ToList();
                        res.orderlist.Add(orderf);

                        return res;
                    }
                    else
                    {
                        log.Debug(result.errorMessage);
                        res.succes = false;
                        res.errorCode = (int)ApiErrorHelper.GetEApiErrorFromOrderTag(result.error);
                        res.messageToDisplay = result.errorMessage;
                        return res;
                    }
                }
                else
                {
                    log.Debug("Token Expiré");
                    res.succes = false;
                    res.messageToDisplay = "Token Expiré";
                    res.errorCode = (int)ApiErrorCode.K901_Expired_token;
                }

            }
            catch (Exception ex)
            {
                log.TraceException(ex);
                res.succes = false;
                res.messageToDisplay = ex.Message;
                res.errorCode = (int)ApiErrorCode.K903_Pricelist_search_error;
            }

            return res;
        }

        /// <summary>
        /// Searches the caller shop's orders by a free-form criterion and returns each order with
        /// its details and covers. When nothing matches, the response carries "not order found",
        /// code K904 and an empty orderlist, so callers can still iterate it. Exceptions report
        /// K903.
        /// </summary>
        public responsefactory SearchOrdersFactory(string critere)
        {
            log.TraceMethod();
            responsefactory res = new responsefactory();
            res.succes = true;
            res.errorCode = 0;
            res.orderlist = new List<orderfactory>();
            try
            {
                if (!GetAPIKey())
                {
                    res.succes = false;
                    res.messageToDisplay = "API KEY not found";
                    res.errorCode = (int)ApiErrorCode.K900_No_token_found;
                }
                else if (IsValidateUser())
                {
                    log.Debug("shopid " + Idshop);
                    log.Debug("critere " + critere);
                    //recupertion du connString
                    string DBConnectionString = ManageCountry(CountryShop);
                    C_DataManagerCentral = new WcfDataLayer.DataManagerWcfNS();
                    C_DataManagerCentral.SetConnectionString(DBConnectionString);
                    // These length tests only choose a log line; the same SearchOrdersByShop call
                    // runs for every form. Example: an 8-character value logs the QR-code message,
                    // and a 10-character value starting with ']' logs the garment-cover message.
                    if (critere.Length == 8)
                        log.Debug(" A partir du QR Code du client 8 chiffres ");
                    else if (critere.Length == 7)
                        log.Debug(" 7 chiffres => A partir du code à barre d’une des housses Numéro(s) de housse(s) client GB ");
                    else if (critere.Length == 10 && critere.Left(1) == "]")
                        log.Debug(" 10 chiffres + ] => A partir du code à barre d’une des housses Numéro(s) de housse(s) client 5àsec Service ");


                    var orders = C_DataManagerCentral.SearchOrdersByShop(Int32.Parse(Idshop), critere);


                    if (orders.Count > 0)
                    {
                        log.Debug("nbre de commandes : " + orders.Count().ToString());
                        foreach (var v in orders)
                        {
                            var orderf = new orderfactory();
                            orderf.order = v;
                            orderf.orderdetail = v.OrdersDetails.ToList();
                            orderf.ordercover = v.Orders_Covers.ToList();

                            res.orderlist.Add(orderf);
                        }
                        return res;
                    }
                    else
                    {
                        log.Debug("order NotFound ");
                        res.succes = false;
                        res.messageToDisplay = "not order found";
                        res.errorCode = (int)ApiErrorCode.K904_Pricelist_not_exist;
                        res.orderlist = new List<orderfactory>();
                        return res;
                    }
                }
                else
                {
                    log.Debug("Token Expiré");
                    res.succes = false;
                    res.messageToDisplay = "Token Expired";
                    res.errorCode = (int)ApiErrorCode.K901_Expired_token;
                }

            }
            catch (Exception ex)
            {
                log.TraceException(ex);
                res.succes = false;
                res.messageToDisplay = ex.Message;
                res.errorCode = (int)ApiErrorCode.K903_Pricelist_search_error;
            }

            return res;
        }

        /// <summary>
        /// Returns the employees of a B2B client. The id is parsed before the API key check, so
        /// non-numeric input reports K903 with the parse message even when the key is missing.
        /// ValidateUser2 throws for a missing token or an unknown shop, and those cases also end in
        /// the catch block.
        /// </summary>
        public EmployeeSearchResult GetEmployeesSearchResult(string sCodigoB2BCliente)
        {
            log.TraceMethod();
            EmployeeSearchResult res = new EmployeeSearchResult();
            res.succes = true;
            res.errorCode = 0;
            try
            {
                int idCliente = Int32.Parse(sCodigoB2BCliente);
                if (!GetAPIKey())
                {
                    res.succes = false;
                    res.messageToDisplay = "API KEY not found";
                    res.errorCode = (int)ApiErrorCode.K900_No_token_found;
                    return res;
                }
                if (ValidateUser2())
                {
                    //recupertion du connString
                    string DBConnectionString = ManageCountry(CountryShop);
                    // A local variable with the field's name is declared here, so the field set by
                    // ValidateUser2 keeps its own instance and this query uses the new one.
                    DataManagerWcfNS C_DataManagerCentral = new WcfDataLayer.DataManagerWcfNS();
                    C_DataManagerCentral.SetConnectionString(DBConnectionString);


                    List<EmployeeSearch> employees = C_DataManagerCentral.GetEmployeeProxiList(idCliente);
                    res.result = employees;
                }
                else
                {
                    log.Debug("Token Expiré");
                    res.succes = false;
                    res.messageToDisplay = "Token Expiré";
                    res.errorCode = (int)ApiErrorCode.K901_Expired_token;
                }
            }
            catch (Exception ex)
            {
                log.TraceException(ex);
                res.succes = false;
                res.messageToDisplay = ex.Message;
                res.errorCode = (int)ApiErrorCode.K903_Pricelist_search_error;
            }
            return res;
        }

        /// <summary>
        /// Looks up a B2B employee by uniform code and returns it as a one-element customer list,
        /// or K902 when nothing matches. The code is passed without the "#" prefix that B2BFactory
        /// and customer_profile add.
        /// </summary>
        public responsefactory GetHousse(string Housse)
        {
            log.TraceMethod();
            responsefactory res = new responsefactory();
            res.succes = true;
            res.errorCode = 0;
            res.orderlist = new List<orderfactory>();
            customerprofil cus = null;
            List<customerprofil> cusList = new List<customerprofil>();
            try
            {
                if (!GetAPIKey())
                {
                    res.succes = false;
                    res.messageToDisplay = "API KEY not found";
                    res.errorCode = (int)ApiErrorCode.K900_No_token_found;
                    return res;
                }
                if (ValidateUser2())
                {
                    log.Debug("Search B2B Housse");
                    // No connection string is set up here; the data manager is the one
                    // ValidateUser2 has just bound to the token's country.
                    cus = C_DataManagerCentral.GetEmployeeB2BByUniformeAllStateForAPI(Housse, true);
                    if (cus != null)
                        cusList.Add(cus);
                    if (cusList.Count > 0)
                    {
                        res.customerlist = cusList;
                        log.Debug("customer OK ");
                        return res;
                    }
                    else
                    {
                        res.succes = false;
                        res.messageToDisplay = "customer not exist";
                        res.errorCode = (int)ApiErrorCode.K902_Customer_not_exist;
                    }
                }
                else
                {
                    log.Debug("Token Expiré");
                    res.succes = false;
                    res.messageToDisplay = "Token Expiré";
                    res.errorCode = (int)ApiErrorCode.K901_Expired_token;
                }

            }
            catch (Exception ex)
            {
                log.TraceException(ex);
                res.succes = false;
                res.messageToDisplay = ex.Message;
                res.errorCode = (int)ApiErrorCode.K903_Pricelist_search_error;
            }

            return res;
        }

        /// <summary>
        /// Looks up a B2B employee from a small garment tag. When EmployeeId and ArticleId both
        /// parse as integers, the narrower profile-by-uniform query is used. Otherwise it falls
        /// back to the plain uniform lookup used by GetHousse. Example: EmployeeId "12" with an
        /// empty ArticleId takes the fallback.
        /// </summary>
        public responsefactory GetMiniTag(string MiniTag, string EmployeeId, string ArticleId)
        {
            log.TraceMethod();
            responsefactory res = new responsefactory();
            res.succes = true;
            res.errorCode = 0;
            res.orderlist = new List<orderfactory>();
            customerprofil cus = null;
            List<customerprofil> cusList = new List<customerprofil>();
            try
            {
                if (!GetAPIKey())
                {
                    res.succes = false;
                    res.messageToDisplay = "API KEY not found";
                    res.errorCode = (int)ApiErrorCode.K900_No_token_found;
                    return res;
                }
                if (ValidateUser2())
                {
                    log.Debug("Search B2B MiniTag");

                    int employeeId = 0;
                    int articleId = 0;
                    if (int.TryParse(EmployeeId, out employeeId) && int.TryParse(ArticleId, out articleId))
                        cus = C_DataManagerCentral.GetCustomerProfileByUniforme(MiniTag, employeeId, articleId, true);
                    else
                        cus = C_DataManagerCentral.GetEmployeeB2BByUniformeAllStateForAPI(MiniTag, true);
                    if (cus != null)
                        cusList.Add(cus);
                    if (cusList.Count > 0)
                    {
                        res.customerlist = cusList;
                        log.Debug("customer OK ");
                        return res;
                    }
                    else
                    {
                        res.succes = false;
                        res.messageToDisplay = "customer not exist";
                        res.errorCode = (int)ApiErrorCode.K902_Customer_not_exist;
                    }
                }
                else
                {
                    log.Debug("Token Expiré");
                    res.succes = false;
                    res.messageToDisplay = "Token Expiré";
                    res.errorCode = (int)ApiErrorCode.K901_Expired_token;
                }

            }
            catch (Exception ex)
            {
                log.TraceException(ex);
                res.succes = false;
                res.messageToDisplay = ex.Message;
                res.errorCode = (int)ApiErrorCode.K903_Pricelist_search_error;
            }

            return res;
        }


        /// <summary>
        /// Lists the B2B customers for a numeric client code within the caller's shop code. The
        /// code is parsed before the try block, so non-numeric input throws to the WCF caller
        /// instead of producing an error response.
        /// </summary>
        public responsefactory B2BGetByCodigo(string sb2bcodigo)
        {
            log.TraceMethod();
            responsefactory res = new responsefactory();
            res.succes = true;
            res.errorCode = 0;
            res.orderlist = new List<orderfactory>();
            customerprofil cus = null;
            List<customerprofil> cusList = new List<customerprofil>();
            var idcliente = int.Parse(sb2bcodigo);

            try
            {
                if (!GetAPIKey())
                {
                    res.succes = false;
                    res.messageToDisplay = "API KEY not found";
                    res.errorCode = (int)ApiErrorCode.K900_No_token_found;
                    return res;
                }
                if (ValidateUser2())
                {
                    log.Debug($"B2BGetByCodigo search: {idcliente}");
                    //recupertion du connString
                    string DBConnectionString = ManageCountry(CountryShop);
                    C_DataManagerCentral = new WcfDataLayer.DataManagerWcfNS();
                    C_DataManagerCentral.SetConnectionString(DBConnectionString);
                    // A failing lookup is only logged, and cusList stays the empty list created
                    // above, so the caller gets K902 rather than an exception message.
                    try
                    {
                        cusList = C_DataManagerCentral.GetCustomerB2BByCodigoAllStateForAPI(idcliente, CodigoShop, true);
                        log.Debug("customer by name OK ");
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.ToString());
                    }
                    if (cusList.Count > 0)
                    {
                        res.customerlist = cusList;
                        log.Debug("customer OK ");
                        return res;
                    }
                    else
                    {
                        res.succes = false;
                        res.messageToDisplay = "customer not exist";
                        res.errorCode = (int)ApiErrorCode.K902_Customer_not_exist;
                    }
                }
                else
                {
                    log.Debug("Token Expiré");
                    res.succes = false;
                    res.messageToDisplay = "Token Expiré";
                    res.errorCode = (int)ApiErrorCode.K901_Expired_token;
                }

            }
            catch (Exception ex)
            {
                log.TraceException(ex);
                res.succes = false;
                res.messageToDisplay = ex.Message;
                res.errorCode = (int)ApiErrorCode.K903_Pricelist_search_error;
            }

            return res;
        }

        /// <summary>
        /// Lists B2B customers linked to a ticket number, passed as text together with the token's
        /// country. The failure handling matches B2BGetByCodigo: a failing lookup is logged and
        /// reported as K902.
        /// </summary>
        public responsefactory b2b_byticketnr(string NrTicket)
        {
            log.TraceMethod();
            responsefactory res = new responsefactory();
            res.succes = true;
            res.errorCode = 0;
            res.orderlist = new List<orderfactory>();
            customerprofil cus = null;
            List<customerprofil> cusList = new List<customerprofil>();

            try
            {
                if (!GetAPIKey())
                {
                    res.succes = false;
                    res.messageToDisplay = "API KEY not found";
                    res.errorCode = (int)ApiErrorCode.K900_No_token_found;
                    return res;
                }
                if (ValidateUser2())
                {
                    log.Debug($"B2BGetByTicketNr search: {NrTicket}");
                    //recupertion du connString
                    string DBConnectionString = ManageCountry(CountryShop);
                    C_DataManagerCentral = new WcfDataLayer.DataManagerWcfNS();
                    C_DataManagerCentral.SetConnectionString(DBConnectionString);
                    try
                    {
                        cusList = C_DataManagerCentral.GetCustomerB2BByTicketNumber(NrTicket, CountryShop, true);
                        log.Debug("customer by name OK ");
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.ToString());
                    }
                    if (cusList.Count > 0)
                    {
                        res.customerlist = cusList;
                        log.Debug("customer OK ");
                        return res;
                    }
                    else
                    {
                        res.succes = false;
                        res.messageToDisplay = "customer not exist";
                        res.errorCode = (int)ApiErrorCode.K902_Customer_not_exist;
                    }
                }
                else
                {
                    log.Debug("Token Expiré");
                    res.succes = false;
                    res.messageToDisplay = "Token Expiré";
                    res.errorCode = (int)ApiErrorCode.K901_Expired_token;
                }
            }
            catch (Exception ex)
            {
                log.TraceException(ex);
                res.succes = false;
                res.messageToDisplay = ex.Message;
                res.errorCode = (int)ApiErrorCode.K903_Pricelist_search_error;
            }

            return res;
        }

        /// <summary>
        /// Classifies the search string with GetSearchType against the caller's country, then runs
        /// exactly one lookup. Customer card is scoped to the caller's shop id; employee card and
        /// uniform use the text as given. Any other type runs a name search scoped to the shop
        /// code. Single matches are wrapped in a list, so every success returns customerlist. Only
        /// the name search has its own try block; a failure there is logged and reported as K902.
        /// </summary>
        public responsefactory B2BFactory2(SearchMdl searchMdl)
        {
            log.TraceMethod();
            responsefactory res = new responsefactory();
            res.succes = true;
            res.errorCode = 0;
            res.orderlist = new List<orderfactory>();
            customerprofil cus = null;
            List<customerprofil> cusList = new List<customerprofil>();

            try
            {
                if (!GetAPIKey())
                {
                    res.succes = false;
                    res.messageToDisplay = "API KEY not found";
                    res.errorCode = (int)ApiErrorCode.K900_No_token_found;
                    return res;
                }
                if (ValidateUser2())
                {
                    var searchType = searchMdl.SearchString.GetSearchType(CountryShop);
                    var searchString = searchMdl.SearchString;
                    log.Debug("Search: " + searchString);

                    //recupertion du connString
                    string DBConnectionString = ManageCountry(CountryShop);
                    C_DataManagerCentral = new WcfDataLayer.DataManagerWcfNS();
                    C_DataManagerCentral.SetConnectionString(DBConnectionString);
                    if (searchType == ECustomerSearchType.B2BCarteClient)
                    {
                        log.Debug("B2B customer by card ");
                        cus = C_DataManagerCentral.GetCustomerB2BByCardNumberAllStateForAPI(searchString, Int32.Parse(Idshop), true);
                        if (cus != null)
                            cusList.Add(cus);
                    }
                    else if (searchType == ECustomerSearchType.B2BCarteEmployee)
                    {
                        log.Debug("B2B employee ");
                        cus = C_DataManagerCentral.GetEmployeeB2BByCardNumberAllStateForAPI(searchString, true);
                        if (cus != null)
                            cusList.Add(cus);
                    }
                    else if (searchType == ECustomerSearchType.B2Bepi)
                    {
                        log.Debug("B2B uniforme ");
                        cus = C_DataManagerCentral.GetEmployeeB2BByUniformeAllStateForAPI(searchString, true);
                        if (cus != null)
                            cusList.Add(cus);
                    }
                    else
                    {
                        log.Debug("B2B customer by name ");
                        try
                        {
                            cusList = C_DataManagerCentral.GetCustomerB2BByNameAllStateForAPI(searchString, CodigoShop, true);
                            log.Debug("customer by name OK ");
                        }
                        catch (Exception ex)
                        {
                            log.Error(ex.ToString());
                        }
                    }

                    if (cusList.Count > 0)
                    {
                        res.customerlist = cusList;
                        log.Debug("customer OK ");
                        return res;
                    }
                    else
                    {
                        res.succes = false;
                        res.messageToDisplay = "customer not exist";
                        res.errorCode = (int)ApiErrorCode.K902_Customer_not_exist;
                    }
                }
                else
                {
                    log.Debug("Token Expiré");
                    res.succes = false;
                    res.messageToDisplay = "Token Expiré";
                    res.errorCode = (int)ApiErrorCode.K901_Expired_token;
                }

            }
            catch (Exception ex)
            {
                log.TraceException(ex);
                res.succes = false;
                res.messageToDisplay = ex.Message;
                res.errorCode = (int)ApiErrorCode.K903_Pricelist_search_error;
            }

            return res;
        }

        /// <summary>
        /// Matches one B2B search string against several formats, and more than one can run in the
        /// same call. A name search runs when the text has no '[' and is not all digits. Card,
        /// employee and uniform lookups then run by prefix rules, and a single match is appended to
        /// the name results. If no single match is found but the name search ran, the call still
        /// succeeds with that list, possibly empty. Only when neither found anything does it report
        /// K902.
        /// </summary>
        public responsefactory B2BFactory(string customer)
        {
            log.TraceMethod();
            responsefactory res = new responsefactory();
            res.succes = true;
            res.errorCode = 0;
            res.orderlist = new List<orderfactory>();
            customerprofil cus = null;
            List<customerprofil> cusList = new List<customerprofil>();
            bool find = false;

            try
            {
                if (!GetAPIKey())
                {
                    res.succes = false;
                    res.messageToDisplay = "API KEY not found";
                    res.errorCode = (int)ApiErrorCode.K900_No_token_found;
                }
                else if (IsValidateUser())
                {
                    log.Debug("customer " + customer);
                    //recupertion du connString
                    string DBConnectionString = ManageCountry(CountryShop);
                    C_DataManagerCentral = new WcfDataLayer.DataManagerWcfNS();
                    C_DataManagerCentral.SetConnectionString(DBConnectionString);

                    long number;
                    // number is only a scratch output. The two flags record whether the text after
                    // its first two characters, taken with Right, parses as a long, and whether
                    // the whole text does.
                    bool isCountryAndNumber = long.TryParse(customer.Right(customer.Length - 2), out number);
                    bool isNumber = long.TryParse(customer, out number);


                    // Example with CountryShop "FR": "fr12345" is not all digits, so the name
                    // search runs. Its first two characters upper-case to "FR" and the rest is
                    // numeric, so card "/fr12345" is also tried, and a card match is returned
                    // together with the name results.
                    if (customer.IndexOf("[") < 0 && !isNumber)
                    {
                        find = true;
                        log.Debug("B2B customer by name ");
                        cusList = C_DataManagerCentral.GetCustomerB2BByNameAllStateForAPI(customer, CodigoShop, true);
                        res.customerlist = cusList;
                        log.Debug("customer by name OK ");
                    }

                    // The card test compares the first two characters case-insensitively and needs
                    // a non-'0' third character. Example: "12345" fails it because "12" is not the
                    // country, and as an all-digit string it also skips the name search, so it
                    // ends in K902.
                    if ((customer.Length > 2 && customer.Substring(2, 1) != "0" && customer.Substring(0, 2).ToUpper() == CountryShop.ToUpper()) && isCountryAndNumber)
                    {
                        log.Debug("B2B customer by card ");
                        cus = C_DataManagerCentral.GetCustomerB2BByCardNumberAllStateForAPI("/" + customer, Int32.Parse(Idshop), true);
                    }


                    if (customer.IndexOf("[") >= 0)
                    {
                        log.Debug("B2B employee ");
                        cus = C_DataManagerCentral.GetEmployeeB2BByCardNumberAllStateForAPI(customer, true);
                    }

                    // Unlike the card test above, this comparison is case-sensitive. Example:
                    // "FR012345" is looked up as uniform "#FR012345", while "fr012345" only
                    // reaches the name search.
                    if (customer.Length > 2 && customer.Substring(2, 1) == "0" && customer.Substring(0, 2) == CountryShop)
                    {
                        log.Debug("B2B uniforme ");
                        cus = C_DataManagerCentral.GetEmployeeB2BByUniformeAllStateForAPI("#" + customer, true);
                    }

                    if (cus != null)
                    {
                        cusList.Add(cus);
                        res.customerlist = cusList;
                        log.Debug("customer OK ");
                        return res;
                    }
                    else
                    {
                        // When the name search ran, the response keeps succes true even with zero
                        // matches.
                        if (!find)
                        {
                            res.succes = false;
                            res.messageToDisplay = "customer not exist";
                            res.errorCode = (int)ApiErrorCode.K902_Customer_not_exist;
                        }
                    }
                }
                else
                {
                    log.Debug("Token Expiré");
                    res.succes = false;
                    res.messageToDisplay = "Token Expiré";
                    res.errorCode = (int)ApiErrorCode.K901_Expired_token;
                }

            }
            catch (Exception ex)
            {
                log.TraceException(ex);
                res.succes = false;
                res.messageToDisplay = ex.Message;
                res.errorCode = (int)ApiErrorCode.K903_Pricelist_search_error;
            }

            return res;
        }

        /// <summary>
        /// Resolves a garment tag for an order through DigiFactoryService and converts it with
        /// Get5netTag. succes is true exactly when the remote error code is 0. The code is mapped
        /// through ApiErrorHelper, and the remote message and tag owner are copied as they come. No
        /// database connection is opened here.
        /// </summary>
        public responsefactory TagByCode(string tag, string orderid)
        {
            log.TraceMethod();
            responsefactory res = new responsefactory();
            res.succes = true;
            res.errorCode = 0;

            _5netEntitiesAPI5net.tag _tag = null;

            try
            {
                if (!GetAPIKey())
                {
                    res.succes = false;
                    res.messageToDisplay = "API KEY not found";
                    res.errorCode = (int)ApiErrorCode.K900_No_token_found;
                }

                else if (IsValidateUser())
                {
                    log.Debug("orderid " + orderid);
                    log.Debug("Appel API 5asec services ");

                    // On one fixed machine name with one fixed tag value, the remote call is
                    // skipped and a canned tag is returned with errorCode 10000.
                    var isOldApi = Environment.MachineName == "DEV-WORKSTATION" && tag == "1234567";
                    if (isOldApi)
                    {
                        //For test just
                        res.succes = true;
                        res.messageToDisplay = "MOQUE";
                        res.errorCode = 10000;
                        res.owner = $"La moquerie centrale";
                        res.tag = new _5netEntitiesAPI5net.tag()
                        {
                            code = tag,
                            comment = "MOQUE",
                            company = new _5netEntitiesAPI5net.CompanyTag
                            {
                                id = "10000",
                                name = "MOECOMP"
                            },
                            id = tag,
                            employee = new _5netEntitiesAPI5net.EmployeeTag
                            {
                                id = "10000",
                                firstName = "MOQOUY",
                                lastName = "Rouge"
                            },
                            idarticle = 2404,
                            idbrand = 157,
                            idcolor = 5,
                            idsize = 100
                        };
                        return res;
                    }

                    // orderid must be integer text; otherwise the parse fails and the call reports
                    // K903.
                    TagByCodeRes result = DigiFactoryService.GetTagByCode(Int32.Parse(orderid), tag);

                    if (result.Tag != null)
                        _tag = result.Tag.Get5netTag();

                    res.succes = result.errorCode == 0;
                    res.tag = _tag;
                    res.messageToDisplay = result.error;
                    res.errorCode = (int)ApiErrorHelper.GetEApiErrorFromTagByCode(result.errorCode);
                    res.owner = result.tagOwner;

                    return res;
                }
                else
                {
                    log.Debug("Token Expiré");
                    res.succes = false;
                    res.messageToDisplay = "Token Expiré";
                    res.errorCode = (int)ApiErrorCode.K901_Expired_token;
                }

            }
            catch (Exception ex)
            {
                log.TraceException(ex);
                res.succes = false;
                res.messageToDisplay = ex.Message;
                res.errorCode = (int)ApiErrorCode.K903_Pricelist_search_error;
            }

            return res;
        }

        /// <summary>
        /// Resolves a garment tag according to customerb2b. A positive value reads the tag from the
        /// B2B database for that customer. Zero or a negative value asks the external service set
        /// by URLApi5asecServices through APIFactory. A null or empty value runs neither lookup and
        /// ends in "tag not exist" with K902. A non-numeric customerb2b throws and reports K903.
        /// </summary>
        public responsefactory Tags(string tag, string customerb2b, string orderid)
        {
            log.TraceMethod();
            responsefactory res = new responsefactory();
            res.succes = true;
            res.errorCode = 0;

            _5netEntitiesAPI5net.tag _tag = null;

            try
            {
                if (!GetAPIKey())
                {
                    res.succes = false;
                    res.messageToDisplay = "API KEY not found";
                    res.errorCode = (int)ApiErrorCode.K900_No_token_found;
                }
                else if (IsValidateUser())
                {
                    log.Debug("tag " + tag);
                    //recupertion du connString
                    string DBConnectionString = ManageCountry(CountryShop);
                    C_DataManagerCentral = new WcfDataLayer.DataManagerWcfNS();
                    C_DataManagerCentral.SetConnectionString(DBConnectionString);

                    if (!string.IsNullOrEmpty(customerb2b))
                    {
                        if (Int32.Parse(customerb2b) > 0)
                        {
                            log.Debug("Tag B2B ");
                            WcfDataLayer.p_WSB2B_GetTagB2BResult tagB2B = C_DataManagerCentral.GetTag(tag, Int32.Parse(customerb2b));

                            // Only the comment and the article, brand, colour and size ids are
                            // copied from the B2B row; code, id and orderid stay unset.
                            if (tagB2B != null)
                            {
                                _tag = new _5netEntitiesAPI5net.tag();
                                _tag.comment = tagB2B.Comment;
                                _tag.idarticle = tagB2B.idarticle;
                                _tag.idbrand = tagB2B.idbrand;
                                _tag.idcolor = tagB2B.idcolor;
                                _tag.idsize = tagB2B.idsize;



                            }
                            else
                            {
                                res.succes = false;
                                res.messageToDisplay = "tag not exist";
                                res.errorCode = (int)ApiErrorCode.K902_Customer_not_exist;
                            }
                        }
                        else
                        {
                            log.Debug("orderid " + orderid);
                            log.Debug("Appel API 5asec services ");
                            APIFactory apif = new API5net.APIFactory();
                            Tags t = apif.SearchTagIn5asecService(Settings.Default.URLApi5asecServices, tag, orderid, log, C_DataManagerCentral);
                            if (t != null)
                            {
                                // The tag object is created as soon as the service answers, and
                                // each id is parsed only when its text is non-empty. A reply with
                                // every field empty still counts as found, with default values.
                                _tag = new _5netEntitiesAPI5net.tag();
                                if (!string.IsNullOrEmpty(t.comment))
                                    _tag.comment = t.comment;
                                if (!string.IsNullOrEmpty(t.article_id))
                                    _tag.idarticle = int.Parse(t.article_id);
                                if (!string.IsNullOrEmpty(t.brand_id))
                                    _tag.idbrand = int.Parse(t.brand_id);
                                if (!string.IsNullOrEmpty(t.color_id))
                                    _tag.idcolor = int.Parse(t.color_id);
                                if (!string.IsNullOrEmpty(t.size_id))
                                    _tag.idsize = int.Parse(t.size_id);
                                if (!string.IsNullOrEmpty(t.order_id))
                                    _tag.orderid = int.Parse(t.order_id);
                            }
                        }
                    }
                    if (_tag != null)
                    {
                        res.tag = _tag;
                        log.Debug("tag OK ");
                        return res;
                    }
                    else
                    {
                        res.succes = false;
                        res.messageToDisplay = "tag not exist";
                        res.errorCode = (int)ApiErrorCode.K902_Customer_not_exist;
                    }
                }
                else
                {
                    log.Debug("Token Expiré");
                    res.succes = false;
                    res.messageToDisplay = "Token Expiré";
                    res.errorCode = (int)ApiErrorCode.K901_Expired_token;
                }

            }
            catch (Exception ex)
            {
                log.TraceException(ex);
                res.succes = false;
                res.messageToDisplay = ex.Message;
                res.errorCode = (int)ApiErrorCode.K903_Pricelist_search_error;
            }

            return res;
        }

        /// <summary>
        /// Returns production details for an article and service pair. idcommande must parse and
        /// the order must load, otherwise the call reports K903. The answer itself comes from
        /// CheckOrderOnDigiAPI. A null there, whether no match or a swallowed remote error, is
        /// reported as "no match found" with code K902.
        /// </summary>
        public responsefactory OrderProductionType(string idcommande, string idarticle, string idservice)
        {
            log.TraceMethod();
            responsefactory res = new responsefactory();
            res.succes = true;
            res.errorCode = 0;

            List<productiontype> orderproductiontype = null;

            try
            {
                if (!GetAPIKey())
                {
                    res.succes = false;
                    res.messageToDisplay = "API KEY not found";
                    res.errorCode = (int)ApiErrorCode.K900_No_token_found;
                }
                else if (IsValidateUser())
                {
                    //recupertion du connString
                    string DBConnectionString = ManageCountry(CountryShop);
                    C_DataManagerCentral = new WcfDataLayer.DataManagerWcfNS();
                    C_DataManagerCentral.SetConnectionString(DBConnectionString);


                    log.Debug("idcommande:" + idcommande + ", idarticle:" + idarticle + ", idservice:" + idservice);
                    var order = C_DataManagerCentral.GetOrderById(int.Parse(idcommande));
                    orderproductiontype = CheckOrderOnDigiAPI(idarticle, idservice);


                    if (orderproductiontype != null)
                    {
                        res.orderproductiontype = orderproductiontype;
                        log.Debug("orderproductiontype OK ");
                        return res;
                    }
                    else
                    {
                        res.succes = false;
                        res.messageToDisplay = "no match found";
                        res.errorCode = (int)ApiErrorCode.K902_Customer_not_exist;
                    }
                }
                else
                {
                    log.Debug("Token Expiré");
                    res.succes = false;
                    res.messageToDisplay = "Token Expiré";
                    res.errorCode = (int)ApiErrorCode.K901_Expired_token;
                }

            }
            catch (Exception ex)
            {
                log.TraceException(ex);
                res.succes = false;
                res.messageToDisplay = ex.Message;
                res.errorCode = (int)ApiErrorCode.K903_Pricelist_search_error;
            }

            return res;
        }

        /// <summary>
        /// Wraps the single DigiFactory provider answer in a one-element list, copying article,
        /// service, on-site flag, subcontractor id and name, and maximum weight. Any exception is
        /// swallowed and returned as null, the same value as no match, so callers cannot tell the
        /// two apart.
        /// </summary>
        List<productiontype> CheckOrderOnDigiAPI(string idarticle, string idservice)
        {
            try
            {
                var result = DigiFactoryService.GetDigiServiceProvider(idarticle, idservice);
                if (result != null)
                {
                    var orderproductiontype = new List<productiontype>();
                    var _productiontype = new productiontype();
                    _productiontype.idarticle = result.id_article;
                    _productiontype.idservice = result.id_service;
                    _productiontype.isonsiteproduction = result.sur_site;
                    _productiontype.subcontractorid = result.sous_traitant;
                    _productiontype.subcontractorname = result.nom_sous_traitant;
                    _productiontype.weight = result.max_weight;
                    orderproductiontype.Add(_productiontype);

                    return orderproductiontype;
                }
                else
                    return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds the same one-element production list from APIFactory's service-provider search at
        /// the URLApi5asecServices address. Unlike CheckOrderOnDigiAPI, exceptions are not caught
        /// here. The search receives C_DataManagerCentral as it stands at call time.
        /// </summary>
        List<productiontype> OldApiCALL(string idarticle, string idservice)
        {
            log.Debug("Appel API 5asec services ");
            List<productiontype> orderproductiontype = null;
            APIFactory apif = new API5net.APIFactory();
            ServiceProvider sp = apif.SearchServiceProviderIn5asecService(Settings.Default.URLApi5asecServices, idarticle, idservice, log, C_DataManagerCentral);
            if (sp != null)
            {
                orderproductiontype = new List<productiontype>();
                var _productiontype = new productiontype();
                _productiontype.idarticle = sp.id_article;
                _productiontype.idservice = sp.id_service;
                _productiontype.isonsiteproduction = sp.sur_site;
                _productiontype.subcontractorid = sp.sous_traitant;
                _productiontype.subcontractorname = sp.nom_sous_traitant;
                _productiontype.weight = sp.max_weight;
                orderproductiontype.Add(_productiontype);

            }
            return orderproductiontype;
        }

        /// <summary>
        /// Records an incoming consumer order as a paid order in the FR database, for a fixed shop
        /// and customer id. Only the API key is checked, with no token; a bad key throws
        /// FaultException instead of returning an error response. Payment references and
        /// per-service comments are folded into the order notes. Customer name, contact and pickup
        /// location are each flattened into a single text field.
        /// </summary>
        public string newordercons(NewOrderCons nod)
        {
            // Reads the caller's address from the WCF remote-endpoint message property so the log
            // shows where the order came from.
            var remote_address = $"HostAddress: {((RemoteEndpointMessageProperty)OperationContext.Current.IncomingMessageProperties[RemoteEndpointMessageProperty.Name]).Address}";
            log.Debug("newordercons called by" + remote_address);
            log.Debug("newordercons params : " + JsonConvert.SerializeObject(nod).Replace("\r\n", " "));
            if (!GetAPIKey())
                throw new FaultException("erreur");

            // This overwrites the shared CountryShop field, which keeps "FR" until the next token
            // check sets it again.
            CountryShop = "FR";
            int CustomerIdShopId = 141;
            int CustomerIdcli = 3160;

            var NOTES = nod.order.notes ?? "";
            // Example: with notes "ring bell" and one service named "Shirt" with comment "stain",
            // NOTES becomes "ring bell", then a CRLF, then "Shirt : stain". A service with a blank
            // comment adds nothing. A blank name drops the "name : " part.
            if (nod.stripe != null && !string.IsNullOrWhiteSpace(nod.stripe.payment_intent_id))
            {
                NOTES += "\r\n payment_intent_id: " + nod.stripe.payment_intent_id + " / customer_id: " + nod.stripe.customer_id;
            }
            foreach (Service service in nod.services ?? Enumerable.Empty<Service>())
                if (!string.IsNullOrWhiteSpace(service.comment))
                {
                    if (!string.IsNullOrWhiteSpace(NOTES))
                        NOTES += "\r\n";

                    if (!string.IsNullOrWhiteSpace(service.name))
                        NOTES += service.name + " : ";
                    NOTES += service.comment;
                }

            string c_Name = (nod.customer.first_name + " " + nod.customer.last_name).Trim();
            // Email and phone are joined with a space into the single contact field, and Trim
            // removes the gap when one of them is empty.
            string c_Phone = (nod.customer.email + " " + nod.customer.phone_number).Trim();
            string shop_address = (nod.location.name + " " + nod.location.address).Trim();


            string DBConnectionString = ManageCountry(CountryShop);
            C_DataManagerCentral = new WcfDataLayer.DataManagerWcfNS();
            C_DataManagerCentral.SetConnectionString(DBConnectionString);

            C_DataManagerCentral.AddNewOrderCons(
                NOTES,
                c_Name,
                c_Phone,
                shop_address,
                CustomerIdShopId,
                CustomerIdcli,
                9, //ord_Status Paid 9
                9); //ord_BonStatus Reglée en ws 9

            return "recu " + nod.ToString();
        }

        /// <summary>
        /// Sets an order's status; id and state must both be integer text. A false result from
        /// UpdateOrdersStatus reports "not updated order" with code K902. Exceptions report K903.
        /// </summary>
        public responsefactory order_update_state(string id, string state)
        {
            log.TraceMethod();
            responsefactory res = new responsefactory();
            res.succes = true;
            res.errorCode = 0;
            try
            {
                if (!GetAPIKey())
                {
                    res.succes = false;
                    res.messageToDisplay = "API KEY not found";
                    res.errorCode = (int)ApiErrorCode.K900_No_token_found;
                }
                else if (IsValidateUser())
                {
                    log.Debug("id " + id);
                    log.Debug("state " + state);
                    //recupertion du connString
                    string DBConnectionString = ManageCountry(CountryShop);
                    C_DataManagerCentral = new WcfDataLayer.DataManagerWcfNS();
                    C_DataManagerCentral.SetConnectionString(DBConnectionString);

                    bool isupdated = C_DataManagerCentral.UpdateOrdersStatus(int.Parse(id), int.Parse(state));
                    if (isupdated)
                    {
                        log.Debug("updated OK");
                        return res;
                    }
                    else
                    {
                        res.succes = false;
                        res.messageToDisplay = "not updated order";
                        res.errorCode = (int)ApiErrorCode.K902_Customer_not_exist;
                    }
                }
                else
                {
                    log.Debug("Token Expiré");
                    res.succes = false;
                    res.messageToDisplay = "Token Expiré";
                    res.errorCode = (int)ApiErrorCode.K901_Expired_token;
                }

            }
            catch (Exception ex)
            {
                log.TraceException(ex);
                res.succes = false;
                res.messageToDisplay = ex.Message;
                res.errorCode = (int)ApiErrorCode.K903_Pricelist_search_error;
            }

            return res;
        }

        /// <summary>
        /// Assigns a ticket series and number to an order; all three values must be integer text.
        /// The result handling matches order_update_state.
        /// </summary>
        public responsefactory order_update_ticket(string id, string serie, string ticket)
        {
            log.TraceMethod();
            responsefactory res = new responsefactory();
            res.succes = true;
            res.errorCode = 0;
            try
            {
                if (!GetAPIKey())
                {
                    res.succes = false;
                    res.messageToDisplay = "API KEY not found";
                    res.errorCode = (int)ApiErrorCode.K900_No_token_found;
                }
                else if (IsValidateUser())
                {
                    log.Debug("id " + id);
                    log.Debug("serie " + serie);
                    log.Debug("ticket " + ticket);
                    //recupertion du connString
                    string DBConnectionString = ManageCountry(CountryShop);
                    C_DataManagerCentral = new WcfDataLayer.DataManagerWcfNS();
                    C_DataManagerCentral.SetConnectionString(DBConnectionString);

                    bool isupdated = C_DataManagerCentral.UpdateOrderTicket(int.Parse(id), int.Parse(serie), int.Parse(ticket));
                    if (isupdated)
                    {
                        log.Debug("updated ticket OK");
                        return res;
                    }
                    else
                    {
                        res.succes = false;
                        res.messageToDisplay = "not updated order";
                        res.errorCode = (int)ApiErrorCode.K902_Customer_not_exist;
                    }
                }
                else
                {
                    log.Debug("Token Expiré");
                    res.succes = false;
                    res.messageToDisplay = "Token Expiré";
                    res.errorCode = (int)ApiErrorCode.K901_Expired_token;
                }
            }
            catch (Exception ex)
            {
                log.TraceException(ex);
                res.succes = false;
                res.messageToDisplay = ex.Message;
                res.errorCode = (int)ApiErrorCode.K903_Pricelist_search_error;
            }

            return res;
        }

        /// <summary>
        /// Looks up customers by client id, passed as text and scoped to the caller's shop, and
        /// returns only the one with the latest updatebasedate_date. An empty list makes First
        /// throw, which reports K909. A null list returns the response with succes still true and
        /// no customer.
        /// </summary>
        public response customer_getcustomerbyidcliente(string idcliente)
        {
            log.TraceMethod();
            response res = new response();
            res.succes = true;
            res.errorCode = 0;
            List<customerprofil> cusList = null;

            try
            {
                if (!GetAPIKey())
                {
                    res.succes = false;
                    res.messageToDisplay = "API KEY not found";
                    res.errorCode = (int)ApiErrorCode.K900_No_token_found;
                }
                else if (IsValidateUser())
                {
                    log.Debug("idcliente: " + idcliente);
                    //recupertion du connString
                    string DBConnectionString = ManageCountry(CountryShop);
                    C_DataManagerCentral = new WcfDataLayer.DataManagerWcfNS();
                    C_DataManagerCentral.SetConnectionString(DBConnectionString);

                    cusList = C_DataManagerCentral.GetCustomersByIdCliente(idcliente, Int32.Parse(Idshop), log);

                    if (cusList != null)
                    {
                        //Last one
                        var result = cusList.OrderByDescending(c => c.updatebasedate_date).First();
                        res.customer = result;
                        log.Debug("customer OK ");
                        if (result.card != null)
                            log.Debug("Qty Abos " + result.subcriptions.Count().ToString());
                        return res;
                    }
                }
                else
                {
                    log.Debug("Token Expiré");
                    res.succes = false;
                    res.messageToDisplay = "Token Expiré";
                    res.errorCode = (int)ApiErrorCode.K901_Expired_token;
                }

            }
            catch (Exception ex)
            {
                log.TraceException(ex);
                res.succes = false;
                res.messageToDisplay = ex.Message;
                res.errorCode = (int)ApiErrorCode.K909_Unknow_error;
            }

            return res;
        }


    }
}
