/*
 * Pairs one row's latency value with that row's raw field strings.
 */
namespace errorValueCheck
{
    struct Sample
    {
        public double latencyData;
        public string[] singleData;
    }

}
