/*
 * Loads four XML files from the XML folder, relative to the current working directory, on a
 * background thread. Each one is handed to B_MainForm.SaveDataTableToDB as a DataTable, in this
 * order: machine parameters, process config, IO config, word bank. One shared XmlDocument is
 * reloaded for each file, and its text is turned into a DataSet whose first table is passed on.
 * Work starts as soon as the object is constructed, and the caller gets no completion signal or
 * result.
 */
using System;
using System.Data;
using System.Text;
using System.Xml;
using System.ComponentModel;
using System.IO;
using AutoWeighingSystem.XML;
using AutoScale.BLL.AWS;

namespace AutoWeighingSystem.XML
{
    public class XmlLoading
    {
        //1、实例化 XmlDocument 类
        XmlDocument xd = new XmlDocument();
        public XmlLoading()
        {
            //异步执行
            try
            {
                BackgroundWorker backgroundWorker = new System.ComponentModel.BackgroundWorker();
                backgroundWorker.DoWork +=
                    (object send, DoWorkEventArgs args) =>
                    {
                        try
                        {
                            AutoScale.BLL.AWS.B_MainForm bMF = new AutoScale.BLL.AWS.B_MainForm();
                            // Set once before the first Load and kept for all four files, so
                            // external DTDs and entities are not fetched.
                            xd.XmlResolver = null;
                            //2、调用 Load 方法，并指定 XML 文件路径
                            xd.Load(@"XML\MachineParameter.xml");
                            //加载设备参数表
                            bMF.SaveDataTableToDB("t_BAS_MachineParameter", ConvertXMLToDataSet(xd.InnerXml).Tables[0]);



                            // Each Load replaces the document's previous contents, so the previous
                            // file must be converted and saved before this call.
                            xd.Load(@"XML\ProcessConfig.xml");
                            //工艺配方管理
                            bMF.SaveDataTableToDB("t_MFG_ProcessConfig",ConvertXMLToDataSet(xd.InnerXml).Tables[0]);


                            xd.Load(@"XML\IOConfig.xml");
                            //加载IO配置表
                            bMF.SaveDataTableToDB("t_SYS_IOConfig",ConvertXMLToDataSet(xd.InnerXml).Tables[0]);

                            xd.Load(@"XML\WordBank.xml");
                            //初始化所有计数器
                            bMF.SaveDataTableToDB("t_SYS_WordBank",ConvertXMLToDataSet(xd.InnerXml).Tables[0]);
                        }
                        catch (Exception msg)
                        {
                            // Any failure, including a missing file or a null DataSet from
                            // ConvertXMLToDataSet, skips the remaining loads and only shows the
                            // message; later files are not tried.
                            System.Windows.MessageBox.Show(msg.Message);
                        }
                    };
                backgroundWorker.RunWorkerCompleted += (send, args) =>
                {
                    // Disposes the worker once DoWork ends, whether it succeeded or failed.
                    backgroundWorker.Dispose();
                };
                backgroundWorker.RunWorkerAsync();
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 这个方法定义了把一个数据表DataTable转换成字符串（XML格式）
        /// </summary>
        /// <param name="xmlDS">数据表</param>
        /// <returns>返回值是 XML 格式的字符串</returns>
        private string ConvertDataTableToXML(DataTable xmlDS)
        {
            MemoryStream stream = null;
            XmlTextWriter writer = null;

            try
            {
                stream = new MemoryStream();
                // The bytes written here are decoded below with UTF8Encoding and trimmed into the
                // returned string; any exception yields String.Empty.
                writer = new XmlTextWriter(stream, Encoding.Default);
                xmlDS.WriteXml(writer);
                int count = (int)stream.Length;
                byte[] arr = new byte[count];
                stream.Seek(0, SeekOrigin.Begin);
                stream.Read(arr, 0, count);
                UTF8Encoding utf = new UTF8Encoding();
                return utf.GetString(arr).Trim();
            }
            catch
            {
                return String.Empty;
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                }
            }
        }
        /// <summary>
        /// 这个方法定义了把一个字符串（XML格式）转换成一个数据集DataSet
        /// </summary>
        /// <param name="xmlData">XML格式的字符串</param>
        /// <returns>返回值是一个数据集</returns>
        private DataSet ConvertXMLToDataSet(string xmlData)
        {
            StringReader stream = null;
            XmlTextReader reader = null;
            try
            {
                DataSet xmlDS = new DataSet();
                stream = new StringReader(xmlData);

                //从stream这个具体的实例来读取，好处是不用考虑文件是否存在的问题，如你使用StreamReader
                //这样就免去了对文件是否为空进行操作
                reader = new XmlTextReader(stream);
                reader.XmlResolver = null;
                // ReadXml infers the schema. For <Params><Item><A>1</A></Item></Params> it creates
                // a table Item with a string column A, which becomes Tables[0].
                xmlDS.ReadXml(reader);
                return xmlDS;
            }
            catch (Exception ex)
            {
                string strTest = ex.Message;
                // Errors are swallowed and null is returned, so the caller's .Tables[0] throws and
                // lands in its catch.
                return null;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }
    }
}
