/*
 * Loads the tank and channel rows of one machine with a single shared query: as a DataSet for a
 * given machine id, or as one table for the running machine's Common.Mtd.MachineID.
 */
using System.Data;

namespace AutoScale.BLL.AWS
{
    /// <summary>
    /// 料罐与管道配置
    /// </summary>
    public class B_TanksConfig
    {
        /// <summary>
        /// Rows come grouped by channel type, then by channel number.
        /// </summary>
        private const string MachineChannelsSql = @"SELECT ChannelType, ChannelNo, AreaNo, BucketGroup, BucketNo, PlcBucketNo, MaterialNo, IsEnabled
            FROM t_BAS_Tanks WHERE MachineID = @m ORDER BY ChannelType, ChannelNo";

        /// <summary>
        /// 一台机的料罐与管道
        /// </summary>
        public DataSet GetMachineChannels(int machineId)
        {
            return SqlHelper.DataSet(MachineChannelsSql, "@m", machineId);
        }

        /// <summary>
        /// 本机（MachineID）的料罐与管道
        /// </summary>
        public DataTable GetChannelsTanks()
        {
            return SqlHelper.Table(MachineChannelsSql, "@m", Common.Mtd.MachineID);
        }
    }
}
