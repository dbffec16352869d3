/*
 * Runs the install-bonus flow through the native plugin and reports the outcome to a callback.
 * LaunchBonusFlow passes the data and request code to BririlinPlugin and reads back an array of a
 * numeric response code, a message and optional encoded bonus data. From these it builds an
 * IbResult and a BonusItem. If the bonus data cannot be decoded, the result becomes
 * IBHELPER_BAD_RESPONSE and the bonus stays null. A given listener is called directly with both
 * before the method returns.
 */
using BririlinPlugin = bririlin.unity.native.BririlinPlugin;
using Log = kairo.unity.util.Log;
using SecureString = kairo.unity.util.SecureString;

namespace system.install.ui
{
    public class IbHelper
    {

        public static readonly SecureString INTENT_ACTION_INSTALL_BONUS = new SecureString("net.welmelia.android.INSTALL_BONUS");
        public static readonly SecureString INTENT_EXTRA_RESPONSE_CODE = new SecureString("net.welmelia.android.Response");
        public static readonly SecureString INTENT_EXTRA_INSTALL_BONUS_DATA_VERSION = new SecureString("net.welmelia.android.InstallBonusDataVersion");
        public static readonly SecureString INTENT_EXTRA_INSTALL_BONUS_DATA = new SecureString("net.welmelia.android.InstallBonusData");
        /// <summary>
        /// The RESPONSE_RESULT_ codes are non-negative; the IBHELPER_ codes below are negative, so
        /// the two sets never overlap.
        /// </summary>
        public const int RESPONSE_RESULT_OK = 0;
        public const int RESPONSE_RESULT_USER_CANCELED = 1;
        public const int RESPONSE_RESULT_ERROR = 2;
        public const int RESPONSE_RESULT_BONUS_ALREADY_RECEIVED = 3;
        public const int IBHELPER_BAD_RESPONSE = -1;
        public const int IBHELPER_ACTIVITY_NOT_FOUND_EXCEPTION = -2;
        public const int IBHELPER_USER_CANCELLED = -3;
        public const int IBHELPER_UNKNOWN_INSTALL_BONUS_RESPONSE = -4;
        public const int IBHELPER_UNKNOWN_ERROR = -5;
        /// <summary>
        /// Gates LogDebug and LogError; off unless EnableDebugLogging(true) is called.
        /// </summary>
        private bool debugLog_ = false;
        private string debugTag_ = "IbHelper";
        private int requestCode_;
        private OnIbBonusFinished bonusListener_;

        public IbHelper()
        {
        }

        public void EnableDebugLogging(bool enable)
        {
            debugLog_ = enable;
        }

        public void LaunchBonusFlow(SecureString data, int requestCode, OnIbBonusFinished listener, string extraData)
        {
            string[] result = BririlinPlugin.LaunchBonusFlow((string)data, requestCode);

            // int.Parse throws on a non-numeric code, and this method does not catch that.
            IbResult ibResult = new IbResult((int.Parse(result[0])), result[1]);

            BonusItem bonusItem = null;
            // A null third entry leaves bonusItem null while the plugin's result stands.
            if (result[2] != null)
            {
                try
                {
                    bonusItem = new BonusItem(result[2]);
                }
                catch (System.Exception e)
                {
                    Log.Info("Failed to read install bonus data.", null);
                    Log.Info("" + e, null);
                    ibResult = new IbResult(IBHELPER_BAD_RESPONSE, "Failed to read install bonus data.");
                }
            }

            if (listener != null)
            {
                listener(ibResult, bonusItem);
            }
        }

        internal void LogDebug(string msg)
        {
            if (debugLog_)
            {
                Log.Info(msg, null);
            }
        }

        internal void LogError(string msg)
        {
            if (debugLog_)
            {
                Log.Info("Install bonus error: " + msg, null);
            }
        }

        // Delegates.
        public delegate void OnIbBonusFinished(IbResult result, BonusItem bonus);
    }
}
