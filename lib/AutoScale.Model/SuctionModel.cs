/*
 * Links a scale type, a screw and a blower to one bucket location and its material; BucketGroup is
 * an int here but a string in BucketsModel.
 */
namespace AutoScale.Model
{
    /// <summary>
    /// 螺杆吸料机与料仓的对应
    /// </summary>
    public class SuctionModel
    {
        public int ScaleType { get; set; }
        public int ScrewNo { get; set; }
        public int BlowerNo { get; set; }
        public int AreaNo { get; set; }
        public int BucketGroup { get; set; }
        public int BucketNo { get; set; }
        public int PlcBucketNo { get; set; }
        public string MaterialNo { get; set; }
    }
}
