/*
 * Holds a work order number in a settable property backed by a private field.
 */
using AutoWeighingSystem.UserControls;

namespace AutoWeighingSystem.Model
{
	public class WinLoadParamter
	{
        private string workOrderNo;

        public string WorkOrderNo
        {
            get { return workOrderNo; }
            set { workOrderNo = value; }
        }
	}
}
