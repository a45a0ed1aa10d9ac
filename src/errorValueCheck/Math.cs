/*
 * Finds outlier rows in an inclusive range of table rows. It parses one column as numbers and
 * takes their natural log, then flags a row when its log value falls outside median ± k × IQR. The
 * quartiles come from an interpolated (n+1)-rank percentile over a sorted copy. That helper
 * returns 0 after it shows an error, and the caller then returns false.
 */
using MathNet.Numerics.Statistics;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MathNet.Numerics;

namespace errorValueCheck
{
    class Math
    {
        public bool GetAbnormalityValue(string[][] data, int groupNumMin, int groupNumMax, int latency, double k,
                                        List<int> errorIndex)
        {
            // errorIndex is cleared first and then receives absolute row indices, not positions
            // within the range.
            errorIndex.Clear();
            List<double> latencyDataArray = new List<double>();

            for (var i = groupNumMin; i <= groupNumMax; i++)
            {
                double latencyData =  Convert.ToDouble(data[i][latency]);
                latencyDataArray.Add(System.Math.Log(latencyData));
            }

            var median = Statistics.Median(latencyDataArray);
            var q1 = getPercentile(latencyDataArray, 25);
            // 0 is the value getPercentile returns after it shows its error, so the run stops here
            // without flagging anything.
            if(q1 == 0)
            {
                return false;
            }
            var q3 = getPercentile(latencyDataArray, 75);
            var iqr = q3 - q1;
            var outlierMin = median - k * iqr;
            var outlierMax = median + k * iqr;

            int row = groupNumMin;
            for (int i = 0; i < latencyDataArray.Count; i++)
            {

                // The upper bound is inclusive and the lower bound is exclusive: with a median of
                // 6, an IQR of 0.4 and k = 1.5, the bounds are 5.4 and 6.6, so 6.6 is flagged and
                // 5.4 is not.
                if (latencyDataArray[i] >= outlierMax || latencyDataArray[i] < outlierMin)
                {
                    errorIndex.Add(row);
                }
                row++;
            }

            return true;
        }

        private double getPercentile(List<double> dataList, double percentile)
        {
            //呼び出し元のリストの並びは行の位置を表すので、コピーを並び替える
            dataList = new List<double>(dataList);
            dataList.Sort();
            double result;

            try
            {
                // With n = 6 at the 25th percentile, rank = 1.75 and the result is d[0] + 0.75 ×
                // (d[1] − d[0]); with n = 7, rank = 2 and the result is d[1].
                var rank = (dataList.Count + 1) * percentile / 100.0;
                if (rank % 1 != 0)
                {
                    var lower = Convert.ToInt32(System.Math.Floor(rank));
                    var upper = lower + 1;
                    result = (rank - lower) * (dataList[upper - 1] - dataList[lower - 1]);
                    result += dataList[lower - 1];
                }
                else
                {
                    result = dataList[Convert.ToInt32(rank) - 1];
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                // Very short lists push an index out of range; for example, n = 1 at the 25th
                // percentile gives rank 0.5 and an index of −1.
                MessageBox.Show(
                    "エラーが発生しました\n反応時間とグループの項目は正しいですか？\n処理を中断します",
                    "エラー",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);

                result = 0;

            }

            return result;
        }
    }
}
