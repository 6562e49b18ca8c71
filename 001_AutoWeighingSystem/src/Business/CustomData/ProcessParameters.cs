/*
 * Holds one record of process readings and the keys that identify it, as properties that each pass
 * straight through to a private field with no checks. Dispose frees nothing. It resets most values
 * to empty text or zero, while SN keeps its value.
 */
using System;

namespace AutoWeighingSystem.Business.CustomData
{
    /// <summary>
    /// 用于插入参数的Model
    /// </summary>
    public class ProcessParameters : IDisposable
    {
        /// <summary>
        /// These are the backing fields. Each property below reads and writes exactly one of them,
        /// so a value is returned exactly as it was set.
        /// </summary>
        string workorderno;
        int batch;
        int sn;
        int type;
        /// <summary>
        /// Readings are stored as decimal, so values such as 0.1 are held exactly rather than as
        /// binary approximations.
        /// </summary>
        decimal time;
        decimal temp;
        decimal speed;
        decimal pressure;
        int condition;
        decimal current;
        decimal power;
        string bucode;

        public string WorkOrderNo
        {
            get { return workorderno; }
            set { workorderno = value; }
        }

        public int Batch
        {
            get { return batch; }
            set { batch = value; }
        }

        public int SN
        {
            get { return sn; }
            set { sn = value; }
        }

        public int Type
        {
            get { return type; }
            set { type = value; }
        }
        public decimal Time
        {
            get { return time; }
            set { time = value; }
        }

        /// <summary>
        /// 温度
        /// </summary>
        public decimal Temperature
        {
            get { return temp; }
            set { temp = value; }
        }

        /// <summary>
        /// 进给速度
        /// </summary>
        public decimal Speed
        {
            get { return speed; }
            set { speed = value; }
        }
        public decimal Pressure
        {
            get { return pressure; }
            set { pressure = value; }
        }

        public int Condition
        {
            get { return condition; }
            set { condition = value; }
        }

        public decimal Current
        {
            get { return current; }
            set { current = value; }
        }

        public decimal Power
        {
            get { return power; }
            set { power = value; }
        }

        public string BU_Code
        {
            get { return bucode; }
            set { bucode = value; }
        }

        /// <summary>
        /// Fields are reset through their setters, so the instance stays usable and can be filled
        /// again.
        /// </summary>
        public void Dispose()
        {
            // Text fields become "" rather than null, so readers after Dispose get an empty string
            // instead of a null reference.
            this.WorkOrderNo = "";
            this.BU_Code = "";
            this.Type = 0;
            this.Time = 0;
            this.Temperature = 0;
            this.Speed = 0;
            this.Condition = 0;
            this.Current = 0;
            this.Batch = 0;
            this.Power = 0;
            this.Pressure = 0;
        }
    }
}
