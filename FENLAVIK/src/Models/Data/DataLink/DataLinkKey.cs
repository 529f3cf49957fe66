/*
 * Defines a fixed set of keys, each a shared static instance built once from a string equal to its
 * own field name. Code can name a key through its field rather than retyping the string. Both
 * constructors pass straight to DataKey, which holds whatever the key actually stores.
 */
namespace FENLAVIK.Models.Data.DataLink
{
    public class DataLinkKey : DataKey
    {
        /// <summary>
        /// The name given here is the only value this class passes to DataKey, and each predefined
        /// key below uses its own field name as that string.
        /// </summary>
        public DataLinkKey(string name) : base(name)
        {

        }

		/// <summary>
		/// Calls the DataKey constructor with no name, for code that needs to create a key before
		/// it has one.
		/// </summary>
		public DataLinkKey() : base()
        {

        }

        /// <summary>
        /// Each key is created once, when the class is first used, and every reader of the field
        /// gets that same instance; keep each string identical to its field name when adding keys.
        /// </summary>
        public static readonly DataLinkKey RPM = new("RPM");
		public static readonly DataLinkKey MAP = new("MAP");
		public static readonly DataLinkKey TPS = new("TPS");
		public static readonly DataLinkKey AFR_ERR = new("AFR_ERR");
		public static readonly DataLinkKey SYNC_STATUS = new("SYNC_STATUS");
		public static readonly DataLinkKey INJ_MAX_DUTY_CNT = new("INJ_MAX_DUTY_CNT");
		public static readonly DataLinkKey TPS_RAW = new("TPS_RAW");
		public static readonly DataLinkKey DAY = new("DAY");
		public static readonly DataLinkKey MONTH = new("MONTH");
		public static readonly DataLinkKey YEAR = new("YEAR");
		public static readonly DataLinkKey HOUR = new("HOUR");
		public static readonly DataLinkKey MIN = new("MIN");
		public static readonly DataLinkKey SEC = new("SEC");
		public static readonly DataLinkKey TC_STATUS = new("TC_STATUS");
		public static readonly DataLinkKey LC_STATUS = new("LC_STATUS");
		public static readonly DataLinkKey ALS_STATUS = new("ALS_STATUS");
		public static readonly DataLinkKey CAN_STATUS = new("CAN_STATUS");
		public static readonly DataLinkKey KNK_STATUS = new("KNK_STATUS");
		public static readonly DataLinkKey BST_STATUS = new("BST_STATUS");
		public static readonly DataLinkKey FC_STATUS = new("FC_STATUS");
		public static readonly DataLinkKey SC_STATUS = new("SC_STATUS");
		public static readonly DataLinkKey SEL_MAP_BOOST = new("SEL_MAP_BOOST");
		public static readonly DataLinkKey SEL_MAP_IGN = new("SEL_MAP_IGN");
		public static readonly DataLinkKey SEL_MAP_INJ = new("SEL_MAP_INJ");
		public static readonly DataLinkKey PPS1_RAW = new("PPS1_RAW");
		public static readonly DataLinkKey PPS2_RAW = new("PPS2_RAW");
		public static readonly DataLinkKey TPPS1_RAW = new("TPPS1_RAW");
		public static readonly DataLinkKey TPPS2_RAW = new("TPPS2_RAW");
		public static readonly DataLinkKey PPS1_VAL = new("PPS1_VAL");
		public static readonly DataLinkKey PPS2_VAL = new("PPS2_VAL");
		public static readonly DataLinkKey TPPS1_VAL = new("TPPS1_VAL");
		public static readonly DataLinkKey TPPS2_VAL = new("TPPS2_VAL");
		public static readonly DataLinkKey DBW_PWM = new("DBW_PWM");
		public static readonly DataLinkKey DBW_BATT_V_MULT = new("DBW_BATT_V_MULT");
    }
}
