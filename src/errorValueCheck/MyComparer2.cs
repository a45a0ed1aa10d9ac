using System.Collections.Generic;

namespace errorValueCheck
{
    //比較器
    class MyComparer2 : IComparer<Sample>
    {
        //コレクションをソートする
        public int Compare(Sample x, Sample y)
        {
            //latencyの値を比較
            return
            (
                x.latencyData.CompareTo(y.latencyData)
            );
        }
    }
}
