using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace FFT
{
    /// <summary>
    /// The burn unit and environmental scenario of a run, written for the results as
    /// 00_results\evreportdata.csv: a header line and one line of values.
    /// </summary>
    public class EVReportData
    {
        private bool _useMetric;
        private BurnUnit _bu;
        private EnvironmentalVariablesScenario _ev;

        public EVReportData(bool useMetric, BurnUnit bu, EnvironmentalVariablesScenario ev)
        {
            _useMetric = useMetric;
            _bu = bu;
            _ev = ev;
        }

        /// <summary>
        /// Values are written as held, in the user's units: with useMetric the unit size turns
        /// from acres into hectares, wind from mph into kph and temperature from °F into °C.
        /// Empty values stay empty. With no scenario loaded (a run from FEPS files) only the unit
        /// is written. The path is relative to the current directory.
        /// </summary>
        public void WriteEVReportData()
        {
            List<string> header = new List<string> { "unit_name", "unit_size", "burn_type", "burn_date", "permit_no" };
            List<string> values = new List<string> { _bu.UnitName, ToUserUnits(_bu.UnitSize, Conversions.AcreToHectare), _bu.BurnType, _bu.BurnDate, _bu.PermitNo };
            foreach (FieldInfo f in null == _ev ? new FieldInfo[0] : EnvironmentalVariablesScenario.TextMembers())
            {
                string value = (string)f.GetValue(_ev);
                if (f.Name.Contains("windspeed"))
                {
                    value = ToUserUnits(value, Conversions.MphToKph);
                }
                else if (f.Name.StartsWith("temp_"))
                {
                    value = ToUserUnits(value, Conversions.FToC);
                }
                header.Add(f.Name);
                values.Add(value);
            }

            string path = Path.Combine(Constants.RESULTS_DIR, Constants.EVREPORT_DATA);
            using (StreamWriter sw = new StreamWriter(File.Open(path, FileMode.Create)))
            {
                sw.WriteLine(String.Join(",", header));
                sw.WriteLine(String.Join(",", values.Select(QuoteCsv)));
            }
        }

        /// <summary>
        /// A value holding a comma or a quote is quoted, its quotes doubled.
        /// </summary>
        private static string QuoteCsv(string value)
        {
            return null != value && value.IndexOfAny(new char[] { ',', '"' }) >= 0 ? String.Format("\"{0}\"", value.Replace("\"", "\"\"")) : value;
        }

        private string ToUserUnits(string value, Func<string, string> toMetric)
        {
            return _useMetric && !String.IsNullOrEmpty(value) ? toMetric(value) : value;
        }
    }
}
