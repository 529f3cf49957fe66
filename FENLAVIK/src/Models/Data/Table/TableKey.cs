/*
 * Declares table keys as shared static instances, each built from its name string through the
 * DataKey base constructor.
 */
using FENLAVIK.Models.Data.Driver;
using FENLAVIK.Models.Data.Table;

namespace FENLAVIK.Models.Data.Table
{
	public class TableKey : DataKey
	{
		public TableKey(string name) : base(name) { }

		/// <summary>
		/// The parameterless constructor sets no name here and relies on the base default.
		/// </summary>
		public TableKey() { }

		//Position sensor table keys
		public static readonly TableKey TPS_HRT = new TableKey("TPS_HRT");
		public static readonly TableKey PPS1_HRT = new TableKey("PPS1_HRT");
		public static readonly TableKey PPS2_HRT = new TableKey("PPS2_HRT");
		public static readonly TableKey TPPS1_HRT = new TableKey("TPPS1_HRT");
		public static readonly TableKey TPPS2_HRT = new TableKey("TPPS2_HRT");
        
		//Drive by wire
		public static readonly TableKey DBW_SPRING_COMP_TBL = new TableKey("DBW_SPRING_COMP_TBL");
		public static readonly TableKey DBW_FRICTION_COMP_TBL = new TableKey("DBW_FRICTION_COMP_TBL");
	}
}
