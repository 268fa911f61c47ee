/*
 * Keeps process-wide startup settings in static state. Init copies its arguments into a new
 * GameInitParams object and stores the login id; the static properties then read from that object.
 * The server address properties return the IPv4 address when the socket layer reports IPv4
 * support, otherwise the IPv6 address, otherwise an empty string. Init must run before any address
 * or port property is read, because data starts null and those getters dereference it. SetLoginId
 * can replace the login id later without touching the parameter object.
 */
using System.Net.Sockets;
using System.Collections.Generic;

namespace client_main_interface{
	public class GameInitParamManager{

		public const string PlayerPrefsKey_LastLoginAccId = "last_login_acc_id";
        public const string PlayerPrefsKey_P32FRegistedFlag = "p32f_registed_flag";

		public const int FixedWidth = 1280;
		public const int FixedHeight = 720;

        // 控制游戏帧率，update执行频率
        public static float FRAME_RATE = 30f;

        // 控制逻辑帧率，一秒钟逻辑帧数
        public static int LOGIC_FRAME_RATE = 30;


        public const string VERSION_KEY = "version_code";
        public const string VERSION_FILE = "version";
        public const string BUNDLE_HASH_FILE = "bundle_hash";
        public const string CACHE_FOLDER = "CachedAssets";
        public const string DOWNLOADED_BUNDLE_LIST = "downloaded_bundle_list";

        public const string MANIFEST_FILE = "AssetBundles";

        /// <summary>
        /// Starts null, and nothing in this class assigns it, so code that reads it must allow for
        /// null. Its string-to-string shape matches the name-to-hash map that
        /// IAssetBundleLoader.SetBundleHashData accepts.
        /// </summary>
        public static Dictionary<string, string> BundleHashData = null;

        /// <summary>
        /// SavedPath and CachedBundleList have the same types as the two arguments of
        /// IAssetBundleLoader.SetCachedBundleList. Both are public and mutable, and no code here
        /// changes them.
        /// </summary>
        public static string SavedPath = string.Empty;
        public static List<string> CachedBundleList = new List<string>();


        /// <summary>
        /// Kept outside GameInitParams so that SetLoginId can change it without rebuilding the
        /// parameter object or repeating Init.
        /// </summary>
        private static string loginId="";


        /// <summary>
        /// Each call replaces data with a new object. A reference taken earlier through
        /// GameInitParams keeps pointing at the old instance. Values are stored exactly as given,
        /// with no checks on the strings, ports or thread counts.
        /// </summary>
        public static void Init(
            string loginId,
            float time_scale,
            bool validate_data,
            bool main_log,
            bool chatting_log,
            bool battle_log,
            int battle_log_filter,
            bool configdata_log,
            bool battle_init_log,
            bool load_manager_log,
            bool network_log,
            bool scene_manager_log,
            bool ui_manager_log,
            bool bundle_update_log,
            bool battle_hp_bar,
            bool battle_floating_num,
            bool head_icon_buff,
            bool battle_skill_btn,
            int init_role_id,
            string res_server_ipv6,
            string res_server_ipv4,
            ushort res_server_port,
            string login_server_ipv6,
            string login_server_ipv4,
            ushort login_server_port,
            bool client_gm,
            bool activate_gm_input,
            bool local_log,
            bool use_caching,
            bool encrypt_bundles,
            bool res_update,
            bool load_by_bundle,
            int load_bundle_thread_num,
            int load_resource_thread_num_by_bundle,
            int load_resource_thread_num_no_bundle
            ){
            data = new GameInitParams();
            data.time_scale = time_scale;
            data.validate_Data = validate_data;
            data.main_log = main_log;
            data.chatting_log = chatting_log;
            data.battle_log = battle_log;
            data.battle_log_filter=battle_log_filter;
            data.configdata_log = configdata_log;
            data.battle_init_log = battle_init_log;
            data.load_manager_log = load_manager_log;
            data.network_log = network_log;
            data.scene_manager_log = scene_manager_log;
            data.ui_manager_log = ui_manager_log;
            data.bundle_update_log = bundle_update_log;
            data.battle_hp_bar = battle_hp_bar;
            data.battle_floating_num = battle_floating_num;
            data.head_icon_buff = head_icon_buff;
            data.battle_skill_btn = battle_skill_btn;
            data.init_role_id = init_role_id;
            data.res_server_ipv6 = res_server_ipv6;
            data.res_server_ipv4 = res_server_ipv4;
            data.res_server_port = res_server_port;
            data.login_server_ipv6 = login_server_ipv6;
            data.login_server_ipv4 = login_server_ipv4;
            data.login_server_port = login_server_port;
            data.client_gm = client_gm;
            data.activate_gm_input = activate_gm_input;
            data.local_log = local_log;
            data.use_caching = use_caching;
            data.encrypt_bundles = encrypt_bundles;
            data.res_update = res_update;
            data.load_by_bundle = load_by_bundle;
            data.load_bundle_thread_num = load_bundle_thread_num;
            data.load_resource_thread_num_by_bundle = load_resource_thread_num_by_bundle;
            data.load_resource_thread_num_no_bundle = load_resource_thread_num_no_bundle;

            // The class name is needed because the loginId parameter hides the static field.
            // Without it, the line would assign the parameter to itself and leave the stored id
            // unchanged.
            GameInitParamManager.loginId = loginId;

        }

        public static void SetLoginId(string loginId){
            GameInitParamManager.loginId = loginId;
        }

        /// <summary>
        /// Returns null until Init has run, and a different object after each later Init.
        /// </summary>
        public static GameInitParams GameInitParams{
            get{
                return data;
            }
        } private static GameInitParams data = null;

        /// <summary>
        /// IPv4 has priority. On a host where Socket.SupportsIPv4 is true, res_server_ipv4 is
        /// returned even if IPv6 is also available. res_server_ipv6 is used only when IPv4 is
        /// unsupported but the OS supports IPv6.
        /// </summary>
        public static string ResourceServerIP{
            get{        
                if(Socket.SupportsIPv4){
                    return data.res_server_ipv4;
                }else if(Socket.OSSupportsIPv6){
                    return data.res_server_ipv6;
                }else{
                    return "";
                }
            }
        }

        public static ushort ResourceServerPort{
            get{
                return data.res_server_port;
            }
        }

        /// <summary>
        /// Uses the same IPv4-then-IPv6-then-empty order as ResourceServerIP, applied to the login
        /// server fields.
        /// </summary>
        public static string LoginServerIP{
            get{
                // system default is ipv4
                if(Socket.SupportsIPv4){
                    return data.login_server_ipv4;
                }else if(Socket.OSSupportsIPv6){
                    return data.login_server_ipv6;
                }else{
                    return "";
                }
            }
        }

        public static ushort LoginServerPort{
            get{
                return data.login_server_port;
            }
        }


        public static string LoginId{
            get {
                return loginId;
            }
        }


	} // class

    /// <summary>
    /// A plain bag of public mutable fields with no validation or defaults beyond the C# zero,
    /// false and null values. Ports are ushort, which limits them to 0–65535.
    /// </summary>
    public class GameInitParams{
    
        public float time_scale;
        public bool validate_Data;
        public bool main_log;
        public bool chatting_log;
        public bool battle_log;
        public int battle_log_filter;
        public bool configdata_log;
        public bool battle_init_log;
        public bool load_manager_log;
        public bool network_log;
        public bool scene_manager_log;
        public bool ui_manager_log;
        public bool bundle_update_log;
        public bool battle_hp_bar;
        public bool battle_floating_num;
        public bool head_icon_buff;
        public bool battle_skill_btn;
        public int init_role_id;
        public string res_server_ipv6;
        public string res_server_ipv4;
        public ushort res_server_port;
        public string login_server_ipv6;
        public string login_server_ipv4;
        public ushort login_server_port;
        public bool client_gm;
        public bool activate_gm_input;
        public bool local_log;
        public bool use_caching;
        public bool encrypt_bundles;
        public bool res_update;
        public bool load_by_bundle;
        public int load_bundle_thread_num;
        public int load_resource_thread_num_by_bundle;
        public int load_resource_thread_num_no_bundle;

    }
}
