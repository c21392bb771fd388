/*
 * Runs the rule, sorts its first table by TitleID and writes one CSV line per distinct title to
 * C:\stuDiscs.txt, overwriting the file. For each title, the number of rows becomes the for-sale
 * count, and the name comes from ClientDatabase with commas replaced. The on-hand column holds the
 * last non-null OnHandCount seen for that title.
 */
using System;
using System.IO;
using System.Data;
using NAnt.Core;
using Brarito.NAnt.Core;
using NAnt.Core.Attributes;

namespace Brarito.NAnt.StuDiscs.Tasks
{
    [TaskName("stuDiscs")]
    public class StuDiscsTask : TaskBase
    {
        private long _kioskId;

        [TaskAttribute("kioskid", Required = true)]
        public long KioskId
        {
            get { return _kioskId; }
            set { _kioskId = value; }
        }

        protected override void ExecuteTask()
        {
            StuClient client = new StuClient();
            ClientDatabase db = new ClientDatabase(this);
                        
            DataSet data = client.ExecuteRule();
            // Sorting groups rows of the same title together, which the change detection in the
            // loop relies on.
            DataView dv = new DataView(data.Tables[0], null, "TitleID", DataViewRowState.CurrentRows);
            using (StreamWriter writer = new StreamWriter("C:\\stuDiscs.txt", false))
            {
                writer.WriteLine("KioskId,Title,ForSaleCount,OnHandCount");
                int titleCount = 0;
                long lastTitle = -1;
                string titleName = null;
                int onHandCount = -1;
                foreach (DataRowView rowView in dv)
                {
                    DataRow row = rowView.Row;
                    long currentTitle = Convert.ToInt64(row["TitleID"]);
                   // Runs on the first row only, seeding the current title so the change check
                   // below does not flush an empty group.
                   if (lastTitle == -1)
                   {
                        lastTitle = currentTitle;
                        // Commas become spaces so the name cannot split into extra CSV columns.
                        titleName = db.GetTitleName(lastTitle).Replace(",", " ");
                        titleCount = 0;
                    }

                    // A new title flushes the finished one, then resets the counters; -1 marks
                    // that no non-null on-hand value has been seen yet.
                    if (currentTitle != lastTitle)
                    {
                        writer.WriteLine(GetLine(titleName, titleCount, onHandCount));
                        lastTitle = currentTitle;
                        titleName = db.GetTitleName(lastTitle).Replace(",", " ");
                        titleCount = 0;
                        onHandCount = -1;
                    }

                    if (row["OnHandCount"] != DBNull.Value)
                    {
                        onHandCount = Convert.ToInt32(row["OnHandCount"]);
                        Log(Level.Warning, string.Format("Current On Hand Count for Title {0}: {1}", currentTitle, onHandCount));
                    }
                    else
                    {
                        Log(Level.Warning, string.Format("Current On Hand Count is NULL for Title {0}", currentTitle));
                    }

                    titleCount++;
                }

                // Flushes the last group; with an empty table the loop never runs, and this writes
                // the kiosk id, an empty name, 0 and 0.
                writer.WriteLine(GetLine(titleName, titleCount, onHandCount));
            }            
        }

        /// <summary>
        /// With no on-hand value the row count is reused: three rows with all NULL counts give
        /// "id,name,3,3", while a last non-null value of 5 gives "id,name,3,5".
        /// </summary>
        private string GetLine(string titleName, int titleCount, int onHandCount)
        {
            return string.Format("{0},{1},{2},{3}", _kioskId, titleName, titleCount, onHandCount == -1 ? titleCount : onHandCount);
        }
    }
}
