/*
 * Produces formatted sequential IDs from the Running counter table. GetNewID locks the active
 * counter rows for a type and reads the newest one. CreateNewID fills that row's format template
 * with the next number and with an optional prefix, company, task type and date, and GetNewID then
 * advances the stored counter and saves. Passing a context in lets this run inside the caller's
 * transaction; the parameterless constructor opens its own context on the configured
 * CrmSqlConnection.
 */
using System;
using System.Linq;
using BelteDor.DataAccess;
using MideFen.Library;
using BelteDor.DataAccess.Entity;
using System.Data;
using System.Globalization;

namespace BelteDor.Business.Utility
{
    public class GenerateID
    {
        MyContext _context = null;

        public GenerateID(MyContext context)
        {
            _context = context;
        }

        public GenerateID()
        {
            _context = new MyContext(BelteDor.DataAccess.Configurator.CrmSqlConnection);
        }

        /// <summary>
        /// Returns an empty string when no active counter exists for the type. Any failure is
        /// rethrown as a new Exception that carries the original's full text.
        /// </summary>
        public string GetNewID(int type_id, string company_code = "", string task_type = "")
        {
            String _newID = "";
            try
            {
                Repository<BelteDor.DataAccess.Entity.Running> _runningRepo = new Repository<BelteDor.DataAccess.Entity.Running>(_context);
                // Touching the counter rows first locks them until the caller's transaction ends, so
                // a second caller waits here and then reads the advanced number.
                _context.Database.ExecuteSqlCommand("UPDATE [Running] SET [RunningNo] = [RunningNo] WHERE [Running_type] = @p0 AND [IsActive] = 1", type_id);
                // If several active rows match, the one with the highest Id is used.
                Running _running = _runningRepo.GetQuery().Where(t => t.Running_type == type_id && t.IsActive == true).OrderByDescending(t => t.Id).FirstOrDefault();

                if (_running != null)
                {
                    // The id is built from RunningNo + 1 and then the stored counter is advanced.
                    _newID = this.CreateNewID(_running,company_code,task_type);

                    _running.RunningNo = _running.RunningNo + 1;
                    _running.UpdateDate = DateTime.Now;
                    _running.UpdateBy = "System";

                    _runningRepo.SaveChanges();
                }

            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }

            return _newID;
        }

        /// <summary>
        /// Replaces tokens in the format: prefix INV, task type A, RunningNo 41 and LengthNumber 5
        /// turn [P]-[T]-[N] into INV-A-00042. PadLeft never truncates, so 123456 stays six digits.
        /// </summary>
        private string CreateNewID(Running running, string company_code, string task_type)
        {
            string sYYYY = "";
            string sMM = "";
            string sDD = "";
            string sNewID = "";

            try
            {
                if (running.IsYear)
                {
                    // The en-US culture fixes the Gregorian calendar, so the year does not depend
                    // on the server's culture.
                    sYYYY = System.DateTime.Now.ToString("yyyy", CultureInfo.CreateSpecificCulture("en-US"));
                    sMM = System.DateTime.Now.ToString("MM", CultureInfo.CreateSpecificCulture("en-US"));
                    sDD = System.DateTime.Now.ToString("dd", CultureInfo.CreateSpecificCulture("en-US"));
                }

                if (!running.Equals(null))
                {
                    int _LastNo = running.RunningNo + 1;
                    int _LenNumber = running.LengthNumber;
                    string _NewNo = _LastNo.ToString().PadLeft(_LenNumber, '0');

                    sNewID = running.Running_format;

                    if (running.Prefix != null || !running.Equals(""))
                    {
                        // A null replacement removes the token, so a null Prefix, or an empty
                        // company code or task type, leaves nothing in the token's place.
                        sNewID = sNewID.Replace("[P]", running.Prefix);
                    }

                    if (company_code != null || company_code != "")
                    {
                        sNewID = sNewID.Replace("[C]", company_code);
                    }

                    if (task_type != null || task_type != "")
                    {
                        sNewID = sNewID.Replace("[T]", task_type);
                    }

                    // Date tokens are filled only when IsYear is set; otherwise they stay in the
                    // ID as literal text.
                    if (sYYYY != "")
                    {
                        sNewID = sNewID.Replace("[YY]", sYYYY.Substring(2));
                        sNewID = sNewID.Replace("[YYYY]", sYYYY);
                        sNewID = sNewID.Replace("[MM]", sMM);
                        sNewID = sNewID.Replace("[DD]", sDD);
                    }

                    sNewID = sNewID.Replace("[N]", _NewNo);
                }

            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }

            return sNewID;
        }

    }
}
