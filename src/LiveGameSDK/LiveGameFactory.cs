/*
 * Turns acknowledgement command strings from the server into enum values through a lookup table
 * that is built the first time it is read. GetMessageAck always reads that table through
 * Instance(), so every call uses the one shared table, whichever object it is called on. Commands
 * missing from the table give the unknown value instead of failing.
 */
using System.Collections.Generic;
using LiveGameSDK;
using UnityEngine.Purchasing;

namespace LiveGameSDK
{
    public class LiveGameFactory
    {
        /// <summary>
        /// The single shared object returned by Instance(). It is created on the first call and
        /// never replaced.
        /// </summary>
        private static LiveGameFactory _instance;

        /// <summary>
        /// Stays null until dictAcks is first read. Because Add throws on a duplicate key, each
        /// command string must appear only once in the table.
        /// </summary>
        private Dictionary<string, LiveGameEnums.EMLiveGameMessageAck> _dictAcks;

        public Dictionary<string, LiveGameEnums.EMLiveGameMessageAck> dictAcks
        {
            get
            {
                // The table is filled only on the first read. Later reads return the same
                // dictionary object without rebuilding it.
                if (_dictAcks == null)
                {
                    _dictAcks = new Dictionary<string, LiveGameEnums.EMLiveGameMessageAck>();

                    _dictAcks.Add("CONNECT_ACK",
                        LiveGameEnums.EMLiveGameMessageAck.EMLiveGameMessageAckConnect);

                    _dictAcks.Add("SYNC_TIME",
                        LiveGameEnums.EMLiveGameMessageAck.EMLiveGameMessageAckSyncTime);

                    _dictAcks.Add("QUIT",
                        LiveGameEnums.EMLiveGameMessageAck.EMLiveGameMessageAckQuit);

                    _dictAcks.Add("CONNECT_DEVICE_ACK",
                        LiveGameEnums.EMLiveGameMessageAck.EMLiveGameMessageAckConnectDevice);

                    _dictAcks.Add("USER_LOGIN_ACK",
                        LiveGameEnums.EMLiveGameMessageAck.EMLiveGameMessageAckUserLogin);

                    _dictAcks.Add("BOOKING_ACK",
                        LiveGameEnums.EMLiveGameMessageAck.EMLiveGameMessageAckBooking);

                    _dictAcks.Add("CANCEL_BOOKING_ACK",
                        LiveGameEnums.EMLiveGameMessageAck.EMLiveGameMessageAckCancelBooking);

                    _dictAcks.Add("RESERVE_GAME_ACK",
                        LiveGameEnums.EMLiveGameMessageAck.EMLiveGameMessageAckReserveGame);

                    _dictAcks.Add("READY_START_GAME_ACK",
                        LiveGameEnums.EMLiveGameMessageAck.EMLiveGameMessageAckReadyStartGame);

                    _dictAcks.Add("START_GAME_ACK",
                        LiveGameEnums.EMLiveGameMessageAck.EMLiveGameMessageAckStartGame);

                    _dictAcks.Add("CONTROL_DEVICE_ACK",
                        LiveGameEnums.EMLiveGameMessageAck.EMLiveGameMessageAckControlDevice);

                    _dictAcks.Add("CLAW_POWER_ACK",
                        LiveGameEnums.EMLiveGameMessageAck.EMLiveGameMessageAckClawPower);

                    _dictAcks.Add("DOWN_CLAW_ACK",
                        LiveGameEnums.EMLiveGameMessageAck.EMLiveGameMessageAckDownClaw);

                    _dictAcks.Add("WIN_PRIZE_ACK",
                        LiveGameEnums.EMLiveGameMessageAck.EMLiveGameMessageAckWinPrize);

                    _dictAcks.Add("HEARTBEAT_ACK",
                        LiveGameEnums.EMLiveGameMessageAck.EMLiveGameMessageAckHeartBeat);

                    _dictAcks.Add("CANCEL_GAME_ACK",
                        LiveGameEnums.EMLiveGameMessageAck.EMLiveGameMessageAckCancelGame);

                    _dictAcks.Add("DEVICE_STATISTICS_ACK",
                        LiveGameEnums.EMLiveGameMessageAck.EMLiveGameMessageAckDeviceStatistics);

                    _dictAcks.Add("USER_ACCESS_AMOUNT_ACK",
                        LiveGameEnums.EMLiveGameMessageAck.EMLiveGameMessageAckUserAccessAmount);
                }

                return _dictAcks;
            }
        }

        /// <summary>
        /// Creates the shared object on the first call and returns that same object on every call
        /// after it.
        /// </summary>
        public static LiveGameFactory Instance()
        {
            if (_instance == null)
            {
                _instance = new LiveGameFactory();
            }

            return _instance;
        }

        public LiveGameEnums.EMLiveGameMessageAck GetMessageAck(string cmd)
        {
            // Keys use the default string comparer, which is exact and case-sensitive. So
            // "connect_ack" does not match "CONNECT_ACK" and maps to unknown. A null cmd makes
            // ContainsKey throw ArgumentNullException rather than return the unknown value.
            if (Instance().dictAcks.ContainsKey(cmd))
            {
                return Instance().dictAcks[cmd];
            }

            // Any command not in the table, such as "PING", ends here as
            // EMLiveGameMessageAckUnknown.
            return LiveGameEnums.EMLiveGameMessageAck.EMLiveGameMessageAckUnknown;
        }
    }
}
