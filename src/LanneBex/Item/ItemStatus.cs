/*
 * Holds an item's settings and the stat changes it applies. Each numeric or boolean value is kept
 * in a private string field and exposed through a property that converts on every access. The
 * setter stores Convert.ToString of the value, and the getter parses that string back. ItemStatus
 * owns one ItemEffect created along with it, and ItemEffect.Clone copies one effect into a new
 * instance through its properties.
 */
using LitJson;
using System;


namespace LanneBex.Item
{
    /// <summary>
    /// The names and enum fields are stored directly; the remaining values go through string-backed
    /// properties.
    /// </summary>
    public class ItemStatus
    {
        private string sItemNum;
        public string ItemName;
        public EquipStyle equipStyle;
        public EffectType effectType;
        public RunStyle runStyle;
        public UseStyle useStyle;
        public ProcessingMode processMode;

        /// <summary>
        /// Setting 42 stores "42", and each read parses it again. Reading before any set passes
        /// null to uint.Parse, which throws ArgumentNullException.
        /// </summary>
        public uint ItemNum
        {
            get
            {
                return uint.Parse(sItemNum);
            }
            set
            {
                this.sItemNum = Convert.ToString(value);
            }
        }
        /// <summary>
        /// Like every string field here, this stays null until its property is set, and reading the
        /// property before then throws.
        /// </summary>
        private string sUseTP;                  //사용에 필요한 TP
        private string sApplyRange;             //적용 가능 사정 거리
        private string sCheckHP;                //HP 상태 체크
        private string sCheckTP;                //TP 상태 체크
        private string sHpUpdown;               //HP 상승, 감소 량( Percentage )
        private string sTpUpdown;               //TP 상승, 감소 량( Percentage )

        private string sClearDebuff;            //Debuff 클리어 상태 체크
        private string sDurationTime;           //지속 시간
        private string sCooltime;               //남은 쿨 타임
        public string IconSpriteName;          //아이콘 이름
        /// <summary>
        /// Created with the item, so each ItemStatus starts with its own effect instance.
        /// </summary>
        public ItemEffect itemEffect = new ItemEffect();

        public ushort UseTP
        {
            get { return ushort.Parse(sUseTP); }
            set { sUseTP = Convert.ToString(value); }
        }
        public byte ApplyRange
        {
            get { return byte.Parse(sApplyRange); }
            set { sApplyRange = Convert.ToString(value); }
        }
        public int CheckHP
        {
            get { return int.Parse(sCheckHP); }
            set { sCheckHP = Convert.ToString(value); }
        }
        public int CheckTP
        {
            get { return int.Parse(sCheckTP); }
            set { sCheckTP = Convert.ToString(value); }
        }
        public int HpUpDown
        {
            get { return int.Parse(sHpUpdown); }
            set { sHpUpdown = Convert.ToString(value); }
        }
        public int TpUpDown
        {
            get { return int.Parse(sTpUpdown); }
            set { sTpUpdown = Convert.ToString(value); }
        }
        /// <summary>
        /// Booleans are stored as "True" or "False", which Boolean.Parse accepts back.
        /// </summary>
        public bool ClearDebuff
        {
            get { return Boolean.Parse(sClearDebuff); }
            set { sClearDebuff = Convert.ToString(value); }
        }
        /// <summary>
        /// Convert.ToString and float.Parse both use the current culture, so a value round-trips
        /// while that culture stays the same. For example, 1.5 is stored as "1,5" under a culture
        /// whose decimal separator is a comma.
        /// </summary>
        public float DurationTime
        {
            get { return float.Parse(sDurationTime); }
            set { sDurationTime = Convert.ToString(value); }
        }
        public float Cooltime
        {
            get { return float.Parse(sCooltime); }
            set { sCooltime = Convert.ToString(value); }
        }
    }

    /// <summary>
    /// Stat and control changes an item applies, each stored as a string and converted on access in
    /// the same way as in ItemStatus.
    /// </summary>
    public class ItemEffect
    {
        private string sAttack;                 //Attack 증가량
        private string sAttackPercent;          //Attack 퍼센티지로 증가량
        private string sDefense;                //Defense 증가량
        private string sDefensePercent;         //Defense 퍼센티지로 증가량
        private string sDamage;                 //Damage 감소량
        private string sDamagePercent;          //Damage 퍼센티지로 감소량

        /// <summary>
        /// Per-axis values read back as sbyte, so each is limited to -128 to 127.
        /// </summary>
        private string sThrottleSpeed;
        private string sYawSpeed;
        private string sPitchSpeed;
        private string sRollSpeed;
        /// <summary>
        /// Per-axis values read back as float, under the same culture rule as
        /// ItemStatus.DurationTime.
        /// </summary>
        private string sThrottleSpeedRate;
        private string sYawSpeedRate;
        private string sPitchSpeedRate;
        private string sRollSpeedRate;

        /// <summary>
        /// Per-axis flags read back as bool, followed by per-axis Direction values read back as
        /// byte in the range 0 to 255.
        /// </summary>
        private string sThrottleLock;
        private string sYawLock;
        private string sPitchLock;
        private string sRollLock;
        private string sThrottleDirection;
        private string sYawDirection;
        private string sPitchDirection;
        private string sRollDirection;

        /// <summary>
        /// Flags read back through Boolean.Parse.
        /// </summary>
        private string sDisableAttack;          //공격 허용
        private string sInvincible;             //무적
        private string sChangeTeam;             //팀 변경

        public int Attack
        {
            get { return int.Parse(sAttack); }
            set { sAttack = Convert.ToString(value); }
        }
        public int AttackPercent
        {
            get { return int.Parse(sAttackPercent); }
            set { sAttackPercent = Convert.ToString(value); }
        }
        public int Defense
        {
            get { return int.Parse(sDefense); }
            set { sDefense = Convert.ToString(value); }
        }
        public int DefensePercent
        {
            get { return int.Parse(sDefensePercent); }
            set { sDefensePercent = Convert.ToString(value); }
        }
        public int Damage
        {
            get { return int.Parse(sDamage); }
            set { sDamage = Convert.ToString(value); }
        }
        public int DamagePercent
        {
            get { return int.Parse(sDamagePercent); }
            set { sDamagePercent = Convert.ToString(value); }
        }
        /// <summary>
        /// The setter takes an sbyte, so the stored text always parses back within range.
        /// </summary>
        public sbyte ThrottleSpeed
        {
            get { return sbyte.Parse(sThrottleSpeed); }
            set { sThrottleSpeed = Convert.ToString(value); }
        }
        public sbyte YawSpeed
        {
            get { return sbyte.Parse(sYawSpeed); }
            set { sYawSpeed = Convert.ToString(value); }
        }
        public sbyte PitchSpeed
        {
            get { return sbyte.Parse(sPitchSpeed); }
            set { sPitchSpeed = Convert.ToString(value); }
        }
        public sbyte RollSpeed
        {
            get { return sbyte.Parse(sRollSpeed); }
            set { sRollSpeed = Convert.ToString(value); }
        }
        public float ThrottleSpeedRate
        {
            get { return float.Parse(sThrottleSpeedRate); }
            set { sThrottleSpeedRate = Convert.ToString(value); }
        }
        public float YawSpeedRate
        {
            get { return float.Parse(sYawSpeedRate); }
            set { sYawSpeedRate = Convert.ToString(value); }
        }
        public float PitchSpeedRate
        {
            get { return float.Parse(sPitchSpeedRate); }
            set { sPitchSpeedRate = Convert.ToString(value); }
        }
        public float RollSpeedRate
        {
            get { return float.Parse(sRollSpeedRate); }
            set { sRollSpeedRate = Convert.ToString(value); }
        }
        public bool ThrottleLock
        {
            get { return bool.Parse(sThrottleLock); }
            set { sThrottleLock = Convert.ToString(value); }
        }
        public bool YawLock
        {
            get { return bool.Parse(sYawLock); }
            set { sYawLock = Convert.ToString(value); }
        }
        public bool PitchLock
        {
            get { return bool.Parse(sPitchLock); }
            set { sPitchLock = Convert.ToString(value); }
        }
        public bool RollLock
        {
            get { return bool.Parse(sRollLock); }
            set { sRollLock = Convert.ToString(value); }
        }
        public byte ThrottleDirection
        {
            get { return byte.Parse(sThrottleDirection); }
            set { sThrottleDirection = Convert.ToString(value); }
        }
        public byte YawDirection
        {
            get { return byte.Parse(sYawDirection); }
            set { sYawDirection = Convert.ToString(value); }
        }
        public byte PitchDirection
        {
            get { return byte.Parse(sPitchDirection); }
            set { sPitchDirection = Convert.ToString(value); }
        }
        public byte RollDirection
        {
            get { return byte.Parse(sRollDirection); }
            set { sRollDirection = Convert.ToString(value); }
        }
        public bool DisabledAttack
        {
            get { return Boolean.Parse(sDisableAttack); }
            set { sDisableAttack = Convert.ToString(value); }
        }
        public bool Invincible
        {
            get { return Boolean.Parse(sInvincible); }
            set { sInvincible = Convert.ToString(value); }
        }
        public bool ChangeTeam
        {
            get { return Boolean.Parse(sChangeTeam); }
            set { sChangeTeam = Convert.ToString(value); }
        }

        /// <summary>
        /// Builds a new ItemEffect and copies all 25 properties through their getters and setters.
        /// Every field must have been set beforehand, since a field still null makes its Parse
        /// throw and stops the copy partway. The copy gets strings freshly produced by
        /// Convert.ToString, and the result is typed as object, so callers cast it back to
        /// ItemEffect.
        /// </summary>
        public object Clone()
        {
            ItemEffect ItemEffect= new ItemEffect();

            // Each property has its own backing field, so the order of these assignments does not
            // change the result.
            ItemEffect.Attack = this.Attack;
            ItemEffect.AttackPercent = this.AttackPercent;
            ItemEffect.ChangeTeam = this.ChangeTeam;
            ItemEffect.Damage = this.Damage;
            ItemEffect.DamagePercent = this.DamagePercent;
            ItemEffect.Defense = this.Defense;
            ItemEffect.DefensePercent = this.DefensePercent;
            ItemEffect.DisabledAttack = this.DisabledAttack;
            ItemEffect.Invincible = this.Invincible;
            ItemEffect.PitchDirection = this.PitchDirection;
            ItemEffect.PitchLock = this.PitchLock;
            ItemEffect.PitchSpeed = this.PitchSpeed;
            ItemEffect.PitchSpeedRate = this.PitchSpeedRate;
            ItemEffect.RollDirection = this.RollDirection;
            ItemEffect.RollLock = this.RollLock;
            ItemEffect.RollSpeed = this.RollSpeed;
            ItemEffect.RollSpeedRate = this.RollSpeedRate;
            ItemEffect.ThrottleDirection = this.ThrottleDirection;
            ItemEffect.ThrottleLock = this.ThrottleLock;
            ItemEffect.ThrottleSpeed = this.ThrottleSpeed;
            ItemEffect.ThrottleSpeedRate = this.ThrottleSpeedRate;
            ItemEffect.YawDirection = this.YawDirection;
            ItemEffect.YawLock = this.YawLock;
            ItemEffect.YawSpeed = this.YawSpeed;
            ItemEffect.YawSpeedRate = this.YawSpeedRate;
            return ItemEffect;
        }
    }
}
