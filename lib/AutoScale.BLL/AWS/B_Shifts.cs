/*
 * Reads every shift from t_BAS_Shifts, sorted by start minute and then id, and puts a blank row
 * with id 0 in front, so a caller can offer it as the choice that applies no shift limit.
 */
using System.Data;

namespace AutoScale.BLL.AWS
{
    /// <summary>
    /// 班别
    /// </summary>
    public class B_Shifts
    {
        /// <summary>
        /// 各班别（id、ShiftName、StartTimeMinutes、EndTimeMinutes：当天 0 点起的分钟数），
        /// 首行 id 为 0，即不按班别限定时间
        /// </summary>
        public DataTable GetShiftEntryByDate()
        {
            DataTable dt = SqlHelper.Table("SELECT id, ShiftName, StartTimeMinutes, EndTimeMinutes FROM t_BAS_Shifts ORDER BY StartTimeMinutes, id");
            DataRow dr = dt.NewRow();
            dr["id"] = 0;
            dr["ShiftName"] = "";
            dr["StartTimeMinutes"] = 0;
            dr["EndTimeMinutes"] = 0;
            dt.Rows.InsertAt(dr, 0);
            return dt;
        }
    }
}
