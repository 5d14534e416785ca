using GiftUnityNetwork;

namespace GiftClient
{
    /// <summary>
    /// The user record as the server sends it; in a request, the fields left null are not changed.
    /// </summary>
    public class GiftUserInfo
    {
        /// <summary>
        /// Field names are the JSON keys LitJson reads and writes, so renaming one changes what is
        /// sent and read.
        /// </summary>
        public string user_id;
        public string ut;
        /// <summary>
        /// Not nullable, so a request always sends coins, 0 if unset.
        /// </summary>
        public long coins;
        public string category;
        public string campaign_id;
        public string af_channel;
        public string media_source;
        public string custom_group;
        public string user_name;
        public string email;
        /// <summary>
        /// Nullable so a request can leave it null, and so unchanged; a plain int would always be
        /// sent.
        /// </summary>
        public int? vip_user;
    }

    /// <summary>
    /// Sign-in ("sign_in") and the user-type change ("modify_user_type").
    /// </summary>
    public class LoginAPIOperation : GiftAPIOperation
    {
        public LoginAPIOperation()
        {
            Path = "/api/login";
        }
    }

    public class LoginAPInput
    {
        /// <summary>
        /// "sign_in" or "modify_user_type", as above.
        /// </summary>
        public string action;
        /// <summary>
        /// Created up front so only the fields to send need setting.
        /// </summary>
        public GiftUserInfo user = new GiftUserInfo();
    }

    public class LoginAPOutput
    {
        public GiftUserInfo user;
        /// <summary>Milliseconds since 1970-01-01 UTC.</summary>
        public long utc_time;
        public GiftRemoteConfig remote_config;
    }

    public class UpdateCurrentUserAPIOperation : GiftAPIOperation
    {
        public UpdateCurrentUserAPIOperation()
        {
            Path = "/api/user/update";
        }
    }

    public class UpdateCurrentUserAPIInput
    {
        public string action;
        public GiftUserInfo user = new GiftUserInfo();
    }

    public class UpdateCurrentUserAPIOutput
    {
    }

    public class SyncTimeAPIOperation : GiftAPIOperation
    {
        public SyncTimeAPIOperation()
        {
            Path = "/api/time";
        }
    }

    public class SyncTimeAPIInput
    {
    }

    public class SyncTimeAPIOutput
    {
    }

    public class LoadUserDataAPIOperation : GiftAPIOperation
    {
        public LoadUserDataAPIOperation()
        {
            // This operation sends data to the server; GetUserDataAPIOperation is the one that
            // fetches it.
            Path = "/api/user/data/upload";
        }
    }

    public class LoadUserDataAPIInput
    {
        public object data;
    }

    public class LoadUserDataAPIOutput
    {
    }

    public class GetUserDataAPIOperation : GiftAPIOperation
    {
        public GetUserDataAPIOperation()
        {
            Path = "/api/user/data/get";
        }
    }

    public class GetUserDataAPIInput
    {
    }

    public class GetUserDataAPIOutput
    {
    }
}
