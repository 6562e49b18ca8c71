/*
 * Holds delegate types and the small state classes behind BackgroundWorker handlers and list
 * predicates for MasterTest. A worker-state class keeps a reference to the owning MasterTest plus
 * the data to save or look up. Its DoWork method calls one b_WeighingRecord or b_MaterialAndTanks
 * method and logs any exception instead of rethrowing it. A paired completion class holds the
 * worker and disposes it from RunWorkerCompleted, which BackgroundWorker raises after DoWork
 * returns. The filter classes keep one key and compare it with a WorkOrder or WorkOrderProcess
 * field, so they can be passed as predicates.
 */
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
		/// <summary>
		/// Carries the material number, its weight and the batch number for a material meter
		/// change.
		/// </summary>
		public delegate void MaterialMeterChangeEventArgs(string MaterialNo, decimal MaterialWeight, int Batch);

		public delegate void WorkBatchEventArgs();

		public delegate void RefreshScheduleEventArgs();

		private sealed partial class OldMaterialQtyWorkerState
		{
			public MasterTest owner;

			public string strScale;

			public BucketsModel bucketsModel;

			/// <summary>
			/// Reads the stock quantity for bucketsModel and stores it, rounded down, as the old
			/// material weight of the scale chosen by strScale. An empty string means no quantity
			/// was found.
			/// </summary>
			public void DoGetOldMaterialQty(object send, DoWorkEventArgs args)
			{
				try
				{
					// Runs on the worker thread, so the result goes into shared static real-time
					// values rather than straight into controls.
					System.Data.DataSet materialQty = this.owner.b_MaterialAndTanks.GetMaterialQty(this.bucketsModel);
					// A null DataSet or one with no tables clears the weight in the else branch.
					if (materialQty != null && materialQty.Tables.Count > 0)
					{
						string strScale = this.strScale;
						if (strScale != null)
						{
							// Scale "1" writes the host values, "2" the deputy values and "3" the
							// liquid values; a null or any other key leaves every value unchanged.
							switch (strScale)
							{
							case "1":
								// Only the MaterialQty column of the first row of the first table
								// is read; further rows are ignored.
								if (materialQty.Tables[0].Rows.Count > 0)
								{
									AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.HostRealTimeValue.oldMaterialWeight = Math.Floor(Convert.ToDouble(materialQty.Tables[0].Rows[0]["MaterialQty"].ToString())).ToString();
								}
								else
								{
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
					// Any failure in the lookup or the parsing ends up here, so the old weight
					// keeps its previous value and the caller gets no error.
					Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
				}
			}
		}

		private sealed class OldMaterialQtyWorkerCompletion
		{
			public OldMaterialQtyWorkerState workerState;

			public BackgroundWorker b;

			/// <summary>
			/// Only disposes the worker once it has finished; the state object needs no cleanup.
			/// </summary>
			public void DisposeWorker(object send, RunWorkerCompletedEventArgs args)
			{
				this.b.Dispose();
			}
		}

		private sealed class CurrentBatchFormulaLineFilter
		{
			public string LineNo;

			/// <summary>
			/// A plain string equality test, so two null line numbers also count as a match.
			/// </summary>
			public bool MatchesLineNo(WorkOrder ln)
			{
				return ln.LineNo == this.LineNo;
			}
		}

		private sealed class RubberFormulaOrderFilter
		{
			public string WorkOrderNo;

			public bool MatchesWorkOrderNo(WorkOrder ln)
			{
				return ln.WorkOrderNo == this.WorkOrderNo;
			}
		}

		private sealed class WorkerProcessOrderFilter
		{
			public string WorkderOrderNo;

			public bool MatchesWorkOrderNo(WorkOrder ln)
			{
				return ln.WorkOrderNo == this.WorkderOrderNo;
			}
		}

		private sealed class WorkerProcessEndStepFilter
		{
			public WorkerProcessOrderFilter orderFilter;

			public WorkOrderProcess endProcess;

			/// <summary>
			/// True for every process step whose SN is equal to or after endProcess's SN, so the
			/// end step itself is included; endProcess must be set before the predicate is used.
			/// </summary>
			public bool IsFromEndProcess1(WorkOrderProcess sn)
			{
				return sn.SN >= this.endProcess.SN;
			}

			public bool IsFromEndProcess2(WorkOrderProcess sn)
			{
				return sn.SN >= this.endProcess.SN;
			}

			public bool IsFromEndProcess3(WorkOrderProcess sn)
			{
				return sn.SN >= this.endProcess.SN;
			}
		}

		private sealed class WorkOrderCompletionWorkerState
		{
			public MasterTest owner;

			public WorkOrderCompletionModel workOrderCompletionModel;

			/// <summary>
			/// Saves the completion model through b_WeighingRecord; a failure is only logged.
			/// </summary>
			public void DoAddWorkOrderCompletion(object send, DoWorkEventArgs args)
			{
				try
				{
					this.owner.b_WeighingRecord.AddWorkOrderCompletion(this.workOrderCompletionModel);
				}
				catch (Exception ex)
				{
					Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
				}
			}
		}

		private sealed class WorkOrderCompletionWorkerCompletion
		{
			public WorkOrderCompletionWorkerState workerState;

			public BackgroundWorker b;

			public void DisposeWorker(object send, RunWorkerCompletedEventArgs args)
			{
				this.b.Dispose();
			}
		}

		private sealed class FormulaDetailOrderFilter
		{
			public string strWorkOrderNO;

			public bool MatchesWorkOrderNo(WorkOrder wo)
			{
				return wo.WorkOrderNo == this.strWorkOrderNO;
			}
		}

		private sealed class WorkOrderBatchOrderFilter
		{
			public string strWorkOrderNO;

			public bool MatchesWorkOrderNo(WorkOrder wo)
			{
				return wo.WorkOrderNo == this.strWorkOrderNO;
			}
		}

		private sealed class WeighingRecordWorkerState
		{
			public MasterTest owner;

			public List<WeighingRecordModel> listWeighingRecordModels;

			public void DoAddWeighingRecord(object send, DoWorkEventArgs args)
			{
				try
				{
					// The whole list is handed over in one call, so any exception in that call is
					// logged once for the list.
					this.owner.b_WeighingRecord.AddWeighingRecord(this.listWeighingRecordModels);
				}
				catch (Exception ex)
				{
					Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
				}
			}
		}

		private sealed class WeighingRecordWorkerCompletion
		{
			public WeighingRecordWorkerState workerState;

			public BackgroundWorker b;

			public void DisposeWorker(object send, RunWorkerCompletedEventArgs args)
			{
				this.b.Dispose();
			}
		}

		private sealed class RealTimeWeighingRecordWorkerState
		{
			public MasterTest owner;

			public WeighingRecordModel weighingRecordModel;

			public void DoAddRealTimeWeighingRecord(object send, DoWorkEventArgs args)
			{
				try
				{
					this.owner.b_WeighingRecord.AddRealTimeWeighingRecord(this.weighingRecordModel);
				}
				catch (Exception ex)
				{
					Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
				}
			}
		}

		private sealed class RealTimeWeighingRecordWorkerCompletion
		{
			public RealTimeWeighingRecordWorkerState workerState;

			public BackgroundWorker b;

			/// <summary>
			/// Runs after the real-time record save has finished, whether the save succeeded or was
			/// logged as failed.
			/// </summary>
			public void FinishRealTimeWeighingRecord(object send, RunWorkerCompletedEventArgs args)
			{
				// For a meter that is not the last one, the owner's oldMeasurementOFF is called
				// with the record's scale number and measurement index. The last meter skips this
				// call.
				if (!this.workerState.weighingRecordModel.isLastMeter)
				{
					this.workerState.owner.oldMeasurementOFF(this.workerState.weighingRecordModel.ScaleNo, this.workerState.weighingRecordModel.MeasurementIndex);
				}
				// The material stock is refreshed after every real-time record, including the last
				// meter.
				this.workerState.owner.GetMaterialStock();
				// The worker is disposed last, after the owner calls have returned.
				this.b.Dispose();
			}
		}

		private sealed class RubberBarcodeWorkerState
		{
			public MasterTest owner;

			public WeighingRecordModel weighingRecordModel;

			public void DoAddRubberBarcode(object send, DoWorkEventArgs args)
			{
				try
				{
					this.owner.b_WeighingRecord.AddRubberBarcode(this.weighingRecordModel);
				}
				catch (Exception ex)
				{
					Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
				}
			}
		}

		private sealed class RubberBarcodeWorkerCompletion
		{
			public RubberBarcodeWorkerState workerState;

			public BackgroundWorker b;

			public void DisposeWorker(object send, RunWorkerCompletedEventArgs args)
			{
				this.b.Dispose();
			}
		}

		private sealed class WeighingRecheckRecordWorkerState
		{
			public MasterTest owner;

			public List<WeighingRecheckRecordModel> listWeighingRecheckRecordModels;

			public void DoAddWeighingRecheckRecord(object send, DoWorkEventArgs args)
			{
				try
				{
					this.owner.b_WeighingRecord.AddWeighingRecheckRecord(this.listWeighingRecheckRecordModels);
				}
				catch (Exception ex)
				{
					Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
				}
			}
		}

		private sealed class WeighingRecheckRecordWorkerCompletion
		{
			public WeighingRecheckRecordWorkerState workerState;

			public BackgroundWorker b;

			public void DisposeWorker(object send, RunWorkerCompletedEventArgs args)
			{
				this.b.Dispose();
			}
		}

		private sealed class DataCollectionWorkerState
		{
			public MasterTest owner;

			public List<DataCollectionModel> listDataCollectionModels;

			public void DoAddDataCollection(object send, DoWorkEventArgs args)
			{
				try
				{
					// RealTimeDataCollection is called with the list before it is stored with
					// AddDataCollection. If the first call throws, the list is not stored.
					this.owner.RealTimeDataCollection(this.listDataCollectionModels);
					this.owner.b_WeighingRecord.AddDataCollection(this.listDataCollectionModels);
				}
				catch (Exception ex)
				{
					Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
				}
			}
		}

		private sealed class DataCollectionWorkerCompletion
		{
			public DataCollectionWorkerState workerState;

			public BackgroundWorker b;

			public void DisposeWorker(object send, RunWorkerCompletedEventArgs args)
			{
				this.b.Dispose();
			}
		}

		private sealed class DataCollectionUpdateWorkerState
		{
			public MasterTest owner;

			public List<DataCollectionModel> listDataCollectionModels;

			public void DoUpdateDataCollection(object send, DoWorkEventArgs args)
			{
				try
				{
					this.owner.b_WeighingRecord.UpdateDataCollection(this.listDataCollectionModels);
				}
				catch (Exception ex)
				{
					Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
				}
			}
		}

		private sealed class DataCollectionUpdateWorkerCompletion
		{
			public DataCollectionUpdateWorkerState workerState;

			public BackgroundWorker b;

			public void DisposeWorker(object send, RunWorkerCompletedEventArgs args)
			{
				this.b.Dispose();
			}
		}

		private sealed class MachineStateWorkerState
		{
			public MasterTest owner;

			public DataCollectionModel dataCollectionModel;

			public void DoUpdateMachineState(object send, DoWorkEventArgs args)
			{
				try
				{
					// Machine state is written only when the DataCollection system setting is on;
					// otherwise the worker does nothing.
					if (AutoWeighingSystem.Business.Common.SystemClass.SystemSetting.DataCollection)
					{
						this.owner.b_WeighingRecord.UpdateMachineState(this.dataCollectionModel);
						// The same model is written twice, the second time with MachineType set to
						// 3. The change is made on the shared model object, so the caller's
						// instance also ends up with MachineType 3.
						this.dataCollectionModel.MachineType = 3;
						this.owner.b_WeighingRecord.UpdateMachineState(this.dataCollectionModel);
					}
				}
				catch (Exception ex)
				{
					Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
				}
			}
		}

		private sealed class MachineStateWorkerCompletion
		{
			public MachineStateWorkerState workerState;

			public BackgroundWorker b;

			public void DisposeWorker(object send, RunWorkerCompletedEventArgs args)
			{
				this.b.Dispose();
			}
		}

		/// <summary>
		/// Holds only the worker, for jobs whose DoWork needs no captured data; the handler
		/// disposes it once the work has completed.
		/// </summary>
		private sealed class WorkerOnlyCompletion
		{
			public BackgroundWorker b;

			public void DisposeWorker(object send, RunWorkerCompletedEventArgs args)
			{
				this.b.Dispose();
			}
		}

		private sealed class WorkerOnlyCompletion2
		{
			public BackgroundWorker b;

			public void DisposeWorker(object send, RunWorkerCompletedEventArgs args)
			{
				this.b.Dispose();
			}
		}
	}
}
