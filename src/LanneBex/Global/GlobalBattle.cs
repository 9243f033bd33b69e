/*
 * Keeps battle-wide state that survives scene loads. A single GlobalBattle component holds the
 * room, two pairs of team lists, a death list and two copies of the local player, while
 * BattlePlayer carries one participant's stats, item slots and item effect. Awake claims the
 * static instance and creates every list and player object, so the other members only work once an
 * Awake that is not a return to the battle menu has run. SetMemberItem writes item numbers into
 * the roomInfo lists, and SetPlayerStatus fills m_BuffPlayer and m_OriginalPlayer from the battle
 * team lists when online or from per-drone offline stats otherwise.
 */
using UnityEngine;
using System.Collections.Generic;
using LanneBex.Item;

namespace LanneBex.Global
{
    /// <summary>
    /// One participant's battle state; Clone gives callers a separate object so one copy can be
    /// changed while another stays as it was.
    /// </summary>
    public class BattlePlayer : System.ICloneable
    {
        public string nickName;
        public uint userIndex;
        public uint score;
        public uint ranking;
        public uint hp;
        public uint tp;
        public uint attack;
        public uint defense;
        public uint contribution;
        public uint flightSlotOne;
        public uint flightSlotTwo;
        public uint flightSlotThree;
        public uint flightSlotFour;
        public uint driveSlotOne;
        public uint driveSlotTwo;
        public uint driveSlotThree;
        public uint driveSlotFour;
        public ushort killCount;
        public byte level;
        public byte droneType;
        public byte placeNum;
        public byte team;
        public byte ready;
        public byte observer;

        public ItemEffect itemEffect;


        public BattlePlayer()
        {

            nickName = string.Empty;
            userIndex = 0;
            score = 0;
            ranking = 0;
            hp = 0;
            tp = 0;
            attack = 0;
            defense = 0;
            contribution = 0;
            flightSlotOne = 0;
            flightSlotTwo = 0;
            flightSlotThree = 0;
            flightSlotFour = 0;
            driveSlotOne = 0;
            driveSlotTwo = 0;
            driveSlotThree = 0;
            driveSlotFour = 0;
            killCount = 0;
            level = 0;
            droneType = 0;
            // The team defaults to 1, not 0, unlike the other numeric fields.
            team = 1;
            placeNum = 0;
            ready = 0;
            observer = 0;


            // Rates and directions start at 1, while additive amounts start at 0 and the lock and
            // state flags start false.
            itemEffect = new ItemEffect();
            itemEffect.Attack = 0;
            itemEffect.AttackPercent = 0;
            itemEffect.DisabledAttack = false;
            itemEffect.Defense = 0;
            itemEffect.DefensePercent = 0;
            itemEffect.Damage = 0;
            itemEffect.DamagePercent = 0;
            itemEffect.ThrottleSpeed = 0;
            itemEffect.YawSpeed = 0;
            itemEffect.PitchSpeed = 0;
            itemEffect.RollSpeed = 0;
            itemEffect.ThrottleSpeedRate = 1.0f;
            itemEffect.YawSpeedRate = 1.0f;
            itemEffect.PitchSpeedRate = 1.0f;
            itemEffect.RollSpeedRate = 1.0f;
            itemEffect.ThrottleLock = false;
            itemEffect.YawLock = false;
            itemEffect.PitchLock = false;
            itemEffect.RollLock = false;
            itemEffect.ThrottleDirection = 1;
            itemEffect.YawDirection = 1;
            itemEffect.PitchDirection = 1;
            itemEffect.RollDirection = 1;
            itemEffect.Invincible = false;
            itemEffect.ChangeTeam = false;


        }

        /// <summary>
        /// Starts from a new instance with constructor defaults, then overwrites every field. The
        /// nickName string is shared, which is harmless because strings are immutable.
        /// </summary>
        public object Clone()
        {
            BattlePlayer _battlePlayer = new BattlePlayer();
            _battlePlayer.nickName = nickName;
            _battlePlayer.userIndex = userIndex;
            _battlePlayer.score = score;
            _battlePlayer.ranking = ranking;
            _battlePlayer.hp = hp;
            _battlePlayer.tp = tp;
            _battlePlayer.attack = attack;
            _battlePlayer.defense = defense;
            _battlePlayer.contribution = contribution;
            _battlePlayer.flightSlotOne = flightSlotOne;
            _battlePlayer.flightSlotTwo = flightSlotTwo;
            _battlePlayer.flightSlotThree = flightSlotThree;
            _battlePlayer.flightSlotFour = flightSlotFour;
            _battlePlayer.driveSlotOne = driveSlotOne;
            _battlePlayer.driveSlotTwo = driveSlotTwo;
            _battlePlayer.driveSlotThree = driveSlotThree;
            _battlePlayer.driveSlotFour = driveSlotFour;
            _battlePlayer.killCount = killCount;
            _battlePlayer.level = level;
            _battlePlayer.droneType = droneType;
            _battlePlayer.team = team;
            _battlePlayer.placeNum = placeNum;
            _battlePlayer.ready = ready;
            _battlePlayer.observer = observer;
            // itemEffect goes through its own Clone instead of sharing the reference; this throws
            // if itemEffect has been set to null.
            _battlePlayer.itemEffect = (ItemEffect)itemEffect.Clone();
            return _battlePlayer;
        }
    }


    /// <summary>
    /// Scene-persistent holder reached through the static instance field.
    /// </summary>
    public class GlobalBattle : MonoBehaviour
    {
        public static GlobalBattle instance;

        /// <summary>
        /// Room key, leader index and a creation flag, all zero or false until a caller sets them.
        /// </summary>
        public class BattleRoom
        {
            public uint roomKey;
            public uint leaderIndex;

            public bool isCreate;

            public BattleRoom()
            {
                roomKey = 0;
                leaderIndex = 0;
                isCreate = false;
            }
        };

        public BattleRoom m_Room;

        public List<uint> m_DieUserIndex;

        /// <summary>
        /// SetPlayerStatus searches these lists for the logged-in user. SetMemberItem works on the
        /// separate roomInfo lists below, so item changes made there do not reach these lists.
        /// </summary>
        public List<BattlePlayer> m_BlueTeam;
        public List<BattlePlayer> m_RedTeam;


        public List<BattlePlayer> roomInfoBlue;
        public List<BattlePlayer> roomInfoRed;

        /// <summary>
        /// SetPlayerStatus fills both from separate clones, so changes to m_BuffPlayer leave
        /// m_OriginalPlayer at the starting values.
        /// </summary>
        public BattlePlayer m_OriginalPlayer;
        public BattlePlayer m_BuffPlayer;

        /// <summary>
        /// Stored as a decimal string; for example, setting 42 stores "42" and reading parses it
        /// back to 42. Until the setter runs, the backing string is null and UInt32.Parse throws
        /// ArgumentNullException.
        /// </summary>
        public uint ServerReceiveUserIndex
        {
            get
            {
                return System.UInt32.Parse(sServerReceiveUserIndex);
            }
            set
            {
                sServerReceiveUserIndex = System.Convert.ToString(value);
            }
        }
        public uint m_AttackUser;
        public uint m_UnderAttackUser;
        public uint serverUnderAttackItem;

        private string sServerReceiveUserIndex;
        public ushort m_BattleTime;

        public int battleMode;
        public int gameType;                                // 개인전, 팀전
        public int battleReadyTime;
        public byte winTeam;

        /// <summary>
        /// Plain wrappers over bGameMode and bGameType, which are separate from the int fields
        /// battleMode and gameType; setting one pair does not change the other.
        /// </summary>
        public byte GameMode
        {
            get
            {
                return bGameMode;
            }
            set
            {
                bGameMode = value;
            }
        }

        public byte GameType
        {
            get
            {
                return bGameType;
            }
            set
            {
                bGameType = value;
            }
        }

        private byte bGameMode;
        private byte bGameType;

        /// <summary>
        /// SetPlayerStatus reads this as the local player's team in offline play.
        /// </summary>
        public byte OFFLineTeam
        {
            get
            {
                return bOfflineTeam;
            }

            set
            {
                bOfflineTeam = value;
            }
        }

        public byte OnLineTeam
        {
            get
            {
                return bOnlineTeam;
            }
            set
            {
                bOnlineTeam = value;
            }
        }

        private byte bOnlineTeam;
        private byte bOfflineTeam;

        private byte bGroupKey;

        public byte GroupKey
        {
            get
            {
                return bGroupKey;
            }

            set
            {
                bGroupKey = value;
            }
        }

        public bool isDead;
        public bool isBattleEnd;

        /// <summary>
        /// m_BattleTime starts at 0, not at this value; nothing here copies one into the other.
        /// </summary>
        public ushort DefaultBattleTime = 300;

        public int count;


        /// <summary>
        /// Only the first component to wake with instance null sets up the shared objects. A later
        /// copy that wakes while instance is set is neither destroyed nor set up, so its lists stay
        /// null.
        /// </summary>
        void Awake()
        {
            // When returning to the battle menu, this new copy is destroyed and the static
            // instance is left as it was.
            if (GlobalInstance.Instance.IsReturnBattleMenu)
            {
                Destroy(gameObject);
            }
            else
            {
                if (instance == null)
                {
                    instance = this;
                    // Everything is created here rather than in field initialisers, so these
                    // members are null until the claiming Awake runs.
                    m_Room = new BattleRoom();
                    m_OriginalPlayer = new BattlePlayer();
                    m_BuffPlayer = new BattlePlayer();
                    m_DieUserIndex = new List<uint>();
                    m_BlueTeam = new List<BattlePlayer>();
                    m_RedTeam = new List<BattlePlayer>();
                    roomInfoBlue = new List<BattlePlayer>();
                    roomInfoRed = new List<BattlePlayer>();
                    // Keeps the object and its lists alive across scene loads until DestroyObject
                    // is called.
                    DontDestroyOnLoad(gameObject);
                }
            }
        }

        /// <summary>
        /// Clears instance first so the next Awake sees null and builds fresh state. It destroys
        /// the gameObject of the component it is called on, which is the kept object only when
        /// called through instance.
        /// </summary>
        public void DestroyObject()
        {
            if (instance != null)
            {
                instance = null;
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// A bLorvovanType of 0 selects the flight slots and any other value selects the drive
        /// slots. Slot numbers 0 to 2 map to slots one to three, and any other value lands in slot
        /// four. The red list is searched first and the first match returns. An unknown user index
        /// changes nothing.
        /// </summary>
        public void SetMemberItem(uint _userIndex, byte bLorvovanType, byte bSlotNum, ushort itemNum)
        {
            if (bLorvovanType == 0)  //플라이트 아이템
            {
                // itemNum is a ushort widened into the uint slot fields, so any value fits.
                for (int i = 0; i < roomInfoRed.Count; ++i)
                {
                    if (roomInfoRed[i].userIndex == _userIndex)
                    {
                        if (bSlotNum == 0)
                            roomInfoRed[i].flightSlotOne = itemNum;
                        else if (bSlotNum == 1)
                            roomInfoRed[i].flightSlotTwo = itemNum;
                        else if (bSlotNum == 2)
                            roomInfoRed[i].flightSlotThree = itemNum;
                        else
                            roomInfoRed[i].flightSlotFour = itemNum;

                        // Returning here means a user found in red is never also updated in blue.
                        return;
                    }
                }

                for (int i = 0; i < roomInfoBlue.Count; ++i)
                {
                    if (roomInfoBlue[i].userIndex == _userIndex)
                    {
                        if (bSlotNum == 0)
                            roomInfoBlue[i].flightSlotOne = itemNum;
                        else if (bSlotNum == 1)
                            roomInfoBlue[i].flightSlotTwo = itemNum;
                        else if (bSlotNum == 2)
                            roomInfoBlue[i].flightSlotThree = itemNum;
                        else
                            roomInfoBlue[i].flightSlotFour = itemNum;

                        return;
                    }
                }
            }
            else // 드라이브
            {
                // Example: SetMemberItem(7, 1, 3, 120) takes this drive branch, and slot 3 falls
                // through to the last else, so user 7's driveSlotFour becomes 120.
                for (int i = 0; i < roomInfoRed.Count; ++i)
                {
                    if (roomInfoRed[i].userIndex == _userIndex)
                    {
                        if (bSlotNum == 0)
                            roomInfoRed[i].driveSlotOne = itemNum;
                        else if (bSlotNum == 1)
                            roomInfoRed[i].driveSlotTwo = itemNum;
                        else if (bSlotNum == 2)
                            roomInfoRed[i].driveSlotThree = itemNum;
                        else
                            roomInfoRed[i].driveSlotFour = itemNum;

                        return;
                    }
                }

                for (int i = 0; i < roomInfoBlue.Count; ++i)
                {
                    if (roomInfoBlue[i].userIndex == _userIndex)
                    {
                        if (bSlotNum == 0)
                            roomInfoBlue[i].driveSlotOne = itemNum;
                        else if (bSlotNum == 1)
                            roomInfoBlue[i].driveSlotTwo = itemNum;
                        else if (bSlotNum == 2)
                            roomInfoBlue[i].driveSlotThree = itemNum;
                        else
                            roomInfoBlue[i].driveSlotFour = itemNum;

                        return;
                    }
                }
            }

        }

        /// <summary>
        /// Online, neither loop breaks, so if the login index appears in both lists the red entry
        /// wins, and within one list the last match wins. If the user is in neither list, both
        /// player fields keep their earlier objects. Offline, only team, droneType and the four
        /// stats of m_BuffPlayer are rewritten, and its other fields keep whatever they held.
        /// </summary>
        public void SetPlayerStatus()
        {
            int i = 0;
            if (GlobalInstance.Instance.IsBattleOnline)
            {
                for (i = 0; i < m_BlueTeam.Count; ++i)
                {
                    if (GlobalInstance.Instance.m_Login.UserIndex == m_BlueTeam[i].userIndex)
                    {
                        // Two separate Clone calls give two separate objects, so buffs applied to
                        // m_BuffPlayer do not change m_OriginalPlayer.
                        m_BuffPlayer = (BattlePlayer)m_BlueTeam[i].Clone();
                        m_OriginalPlayer = (BattlePlayer)m_BlueTeam[i].Clone();
                    }
                }
                for (i = 0; i < m_RedTeam.Count; ++i)
                {
                    if (GlobalInstance.Instance.m_Login.UserIndex == m_RedTeam[i].userIndex)
                    {
                        m_BuffPlayer = (BattlePlayer)m_RedTeam[i].Clone();
                        m_OriginalPlayer = (BattlePlayer)m_RedTeam[i].Clone();
                    }
                }
            }
            else
            {
                // The offline team comes from the OFFLineTeam property's backing field.
                m_BuffPlayer.team = bOfflineTeam;

                // The login drone type chooses which offline stat block is copied: tiger and rhino
                // are checked by value.
                if (GlobalInstance.Instance.m_Login.DroneType == (byte)Network.DorreniaPacket.TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_TIGER)
                {
                    m_BuffPlayer.droneType = (byte)Network.DorreniaPacket.TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_TIGER;
                    m_BuffPlayer.attack = GlobalInstance.Instance.offlineTigerStatus.ATK;
                    m_BuffPlayer.defense = GlobalInstance.Instance.offlineTigerStatus.DEF;
                    m_BuffPlayer.tp = GlobalInstance.Instance.offlineTigerStatus.TP;
                    m_BuffPlayer.hp = GlobalInstance.Instance.offlineTigerStatus.HP;
                }
                else if (GlobalInstance.Instance.m_Login.DroneType == (byte)Network.DorreniaPacket.TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_RHINO)
                {
                    m_BuffPlayer.droneType = (byte)Network.DorreniaPacket.TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_RHINO;
                    m_BuffPlayer.attack = GlobalInstance.Instance.offlineRhinoStatus.ATK;
                    m_BuffPlayer.defense = GlobalInstance.Instance.offlineRhinoStatus.DEF;
                    m_BuffPlayer.tp = GlobalInstance.Instance.offlineRhinoStatus.TP;
                    m_BuffPlayer.hp = GlobalInstance.Instance.offlineRhinoStatus.HP;
                }
                else
                {
                    // Any drone type other than tiger or rhino lands here and uses the WOOLF type
                    // with offlineWolfStatus.
                    m_BuffPlayer.droneType = (byte)Network.DorreniaPacket.TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_WOOLF;
                    m_BuffPlayer.attack = GlobalInstance.Instance.offlineWolfStatus.ATK;
                    m_BuffPlayer.defense = GlobalInstance.Instance.offlineWolfStatus.DEF;
                    m_BuffPlayer.tp = GlobalInstance.Instance.offlineWolfStatus.TP;
                    m_BuffPlayer.hp = GlobalInstance.Instance.offlineWolfStatus.HP;
                }

                // Taken after the stats are set, so the original matches the buffed copy at the
                // start of the battle but is a separate object.
                m_OriginalPlayer = (BattlePlayer)m_BuffPlayer.Clone();
            }
        }
    }
}
