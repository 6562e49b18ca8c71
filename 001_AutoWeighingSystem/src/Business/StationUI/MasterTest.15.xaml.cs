using AutoScale.Model.AWS;
using Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Markup;

namespace AutoWeighingSystem.Business.StationUI
{
	public partial class MasterTest : UserControl, IComponentConnector
	{
		public delegate void MaterialMeterChangeEventArgs(string MaterialNo, decimal MaterialWeight, int Batch);

		public delegate void WorkBatchEventArgs();

		public delegate void RefreshScheduleEventArgs();

		private sealed partial class uf
		{
			public void jaq(object send, DoWorkEventArgs args)
			{
				try
				{
					// Runs on a BackgroundWorker thread; any exception is only logged, so a failed
					// query leaves the scale's previous remaining quantity in place instead of
					// clearing it.
					System.Data.DataSet materialQty = this.jap.b_MaterialAndTanks.GetMaterialQty(this.bucketsModel);
					if (materialQty != null && materialQty.Tables.Count > 0)
					{
						// Only scale numbers "1", "2" and "3" are handled; any other value or null
						// updates no display value at all.
						string strScale = this.strScale;
						if (strScale != null)
						{
							switch (strScale)
							{
							case "1":
								if (materialQty.Tables[0].Rows.Count > 0)
								{
									// The first row's MaterialQty is rounded down to a whole
									// number before display, e.g. 12.9 becomes "12" and -0.5
									// becomes "-1". A non-numeric or DBNull value throws and is
									// logged.
									AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.HostRealTimeValue.oldMaterialWeight = Math.Floor(Convert.ToDouble(materialQty.Tables[0].Rows[0]["MaterialQty"].ToString())).ToString();
								}
								else
								{
									// An empty string marks "no quantity known" when the query
									// returns a table without rows.
									AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.HostRealTimeValue.oldMaterialWeight = "";
								}
								break;
							case "2":
								if (materialQty.Tables[0].Rows.Count > 0)
								{
									AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.DeputyRealTimeValue.oldMaterialWeight = Math.Floor(Convert.ToDouble(materialQty.Tables[0].Rows[0]["MaterialQty"].ToString())).ToString();
								}
								else
								{
									AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.DeputyRealTimeValue.oldMaterialWeight = "";
								}
								break;
							case "3":
								if (materialQty.Tables[0].Rows.Count > 0)
								{
									AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.LiquidRealTimeValue.oldMaterialWeight = Math.Floor(Convert.ToDouble(materialQty.Tables[0].Rows[0]["MaterialQty"].ToString())).ToString();
								}
								else
								{
									AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.LiquidRealTimeValue.oldMaterialWeight = "";
								}
								break;
							}
						}
					}
					else
					{
						// A null result or a result with no tables clears the value just like an
						// empty table does.
						string strScale = this.strScale;
						if (strScale != null)
						{
							switch (strScale)
							{
							case "1":
								AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.HostRealTimeValue.oldMaterialWeight = "";
								break;
							case "2":
								AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.DeputyRealTimeValue.oldMaterialWeight = "";
								break;
							case "3":
								AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.LiquidRealTimeValue.oldMaterialWeight = "";
								break;
							}
						}
					}
				}
				catch (Exception ex)
				{
					Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
				}
			}
		}

		/// <summary>
		/// Pairs a worker with its completion handler so the worker is disposed once its job has
		/// finished.
		/// </summary>
		private sealed class ug
		{
			public uf jar;

			public BackgroundWorker b;

			public void jas(object send, RunWorkerCompletedEventArgs args)
			{
				this.b.Dispose();
			}
		}

		private sealed class uh
		{
			public string LineNo;

			public bool jat(WorkOrder ln)
			{
				return ln.LineNo == this.LineNo;
			}
		}

		private sealed class ui
		{
			public string WorkOrderNo;

			public bool jau(WorkOrder ln)
			{
				return ln.WorkOrderNo == this.WorkOrderNo;
			}
		}

		private sealed class uj
		{
			public string WorkderOrderNo;

			public bool jav(WorkOrder ln)
			{
				return ln.WorkOrderNo == this.WorkderOrderNo;
			}
		}

		private sealed class uk
		{
			public uj jaw;

			public WorkOrderProcess endProcess;

			/// <summary>
			/// Matches every process step from the end step onward, inclusive by SN. For example,
			/// with endProcess.SN = 3, steps 3, 4 and 5 match.
			/// </summary>
			public bool jax(WorkOrderProcess sn)
			{
				return sn.SN >= this.endProcess.SN;
			}

			public bool jay(WorkOrderProcess sn)
			{
				return sn.SN >= this.endProcess.SN;
			}

			public bool jaz(WorkOrderProcess sn)
			{
				return sn.SN >= this.endProcess.SN;
			}
		}

		private sealed class ul
		{
			public MasterTest jba;

			public WorkOrderCompletionModel workOrderCompletionModel;

			/// <summary>
			/// Saves the work-order completion off the UI thread. A failure is only logged, so the
			/// caller gets no signal that the save did not happen.
			/// </summary>
			public void jbb(object send, DoWorkEventArgs args)
			{
				try
				{
					this.jba.b_WeighingRecord.AddWorkOrderCompletion(this.workOrderCompletionModel);
				}
				catch (Exception ex)
				{
					Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
				}
			}
		}

		private sealed class um
		{
			public ul jbc;

			public BackgroundWorker b;

			public void jbd(object send, RunWorkerCompletedEventArgs args)
			{
				this.b.Dispose();
			}
		}

		private sealed class un
		{
			public string strWorkOrderNO;

			public bool jbe(WorkOrder wo)
			{
				return wo.WorkOrderNo == this.strWorkOrderNO;
			}
		}

		private sealed class uo
		{
			public string strWorkOrderNO;

			public bool jbf(WorkOrder wo)
			{
				return wo.WorkOrderNo == this.strWorkOrderNO;
			}
		}

		private sealed class up
		{
			public MasterTest jbg;

			public List<WeighingRecordModel> listWeighingRecordModels;

			public void jbh(object send, DoWorkEventArgs args)
			{
				try
				{
					this.jbg.b_WeighingRecord.AddWeighingRecord(this.listWeighingRecordModels);
				}
				catch (Exception ex)
				{
					Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
				}
			}
		}

		private sealed class uq
		{
			public up jbi;

			public BackgroundWorker b;

			public void jbj(object send, RunWorkerCompletedEventArgs args)
			{
				this.b.Dispose();
			}
		}

		private sealed class ur
		{
			public MasterTest jbk;

			public WeighingRecordModel weighingRecordModel;

			public void jbl(object send, DoWorkEventArgs args)
			{
				try
				{
					this.jbk.b_WeighingRecord.AddRealTimeWeighingRecord(this.weighingRecordModel);
				}
				catch (Exception ex)
				{
					Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
				}
			}
		}

		private sealed class us
		{
			public ur jbm;

			public BackgroundWorker b;

			public void jbn(object send, RunWorkerCompletedEventArgs args)
			{
				// Runs after the real-time record save, even if that save threw and was logged.
				// The measurement is switched off only when it was not the last meter, and stock
				// is refreshed in either case.
				if (!this.jbm.weighingRecordModel.isLastMeter)
				{
					this.jbm.jbk.oldMeasurementOFF(this.jbm.weighingRecordModel.ScaleNo, this.jbm.weighingRecordModel.MeasurementIndex);
				}
				// Stock is reread after each real-time record, so the displayed stock follows the
				// record that was just written.
				this.jbm.jbk.GetMaterialStock();
				this.b.Dispose();
			}
		}

		private sealed class ut
		{
			public MasterTest jbo;

			public WeighingRecordModel weighingRecordModel;

			public void jbp(object send, DoWorkEventArgs args)
			{
				try
				{
					this.jbo.b_WeighingRecord.AddRubberBarcode(this.weighingRecordModel);
				}
				catch (Exception ex)
				{
					Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
				}
			}
		}

		private sealed class uu
		{
			public ut jbq;

			public BackgroundWorker b;

			public void jbr(object send, RunWorkerCompletedEventArgs args)
			{
				this.b.Dispose();
			}
		}

		private sealed class uv
		{
			public MasterTest jbs;

			public List<WeighingRecheckRecordModel> listWeighingRecheckRecordModels;

			public void jbt(object send, DoWorkEventArgs args)
			{
				try
				{
					this.jbs.b_WeighingRecord.AddWeighingRecheckRecord(this.listWeighingRecheckRecordModels);
				}
				catch (Exception ex)
				{
					Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
				}
			}
		}

		private sealed class uw
		{
			public uv jbu;

			public BackgroundWorker b;

			public void jbv(object send, RunWorkerCompletedEventArgs args)
			{
				this.b.Dispose();
			}
		}

		private sealed class ux
		{
			public MasterTest jbw;

			public List<DataCollectionModel> listDataCollectionModels;

			public void jbx(object send, DoWorkEventArgs args)
			{
				try
				{
					// The real-time collection step runs before the records are stored. If it
					// throws, AddDataCollection is skipped for the whole list.
					this.jbw.RealTimeDataCollection(this.listDataCollectionModels);
					this.jbw.b_WeighingRecord.AddDataCollection(this.listDataCollectionModels);
				}
				catch (Exception ex)
				{
					Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
				}
			}
		}

		private sealed class uy
		{
			public ux jby;

			public BackgroundWorker b;

			public void jbz(object send, RunWorkerCompletedEventArgs args)
			{
				this.b.Dispose();
			}
		}

		private sealed class uz
		{
			public MasterTest jca;

			public List<DataCollectionModel> listDataCollectionModels;

			public void jcb(object send, DoWorkEventArgs args)
			{
				try
				{
					this.jca.b_WeighingRecord.UpdateDataCollection(this.listDataCollectionModels);
				}
				catch (Exception ex)
				{
					Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
				}
			}
		}

		private sealed class va
		{
			public uz jcc;

			public BackgroundWorker b;

			public void jcd(object send, RunWorkerCompletedEventArgs args)
			{
				this.b.Dispose();
			}
		}

		private sealed class vb
		{
			public MasterTest jce;

			public DataCollectionModel dataCollectionModel;

			public void jcf(object send, DoWorkEventArgs args)
			{
				try
				{
					// Machine state is written only when data collection is enabled in the system
					// settings; otherwise the worker does nothing.
					if (AutoWeighingSystem.Business.Common.SystemClass.SystemSetting.DataCollection)
					{
						this.jce.b_WeighingRecord.UpdateMachineState(this.dataCollectionModel);
						// The same model is written twice: first with its incoming MachineType,
						// then with MachineType forced to 3. This changes the caller's object, so
						// the caller sees 3 afterwards.
						this.dataCollectionModel.MachineType = 3;
						this.jce.b_WeighingRecord.UpdateMachineState(this.dataCollectionModel);
					}
				}
				catch (Exception ex)
				{
					Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
				}
			}
		}

		private sealed class vc
		{
			public vb jcg;

			public BackgroundWorker b;

			public void jch(object send, RunWorkerCompletedEventArgs args)
			{
				this.b.Dispose();
			}
		}

		private sealed class vd
		{
			/// <summary>
			/// Holds only the worker, so the completion handler can dispose it; its work handler is
			/// not part of this class.
			/// </summary>
			public BackgroundWorker b;

			public void jci(object send, RunWorkerCompletedEventArgs args)
			{
				this.b.Dispose();
			}
		}

		private sealed class ve
		{
			public BackgroundWorker b;

			public void jcj(object send, RunWorkerCompletedEventArgs args)
			{
				this.b.Dispose();
			}
		}
	}
}
