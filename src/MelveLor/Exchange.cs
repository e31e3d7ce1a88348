namespace MelveLor
{
    /// <summary>A token exchange (store purchase) as analytics reports it.</summary>
    public class Exchange
    {
        public string TransactionId { get; set; }

        public string ExchangeType { get; set; }

        public string ExchangeOptionIdentifier { get; set; }

        public double GoPlayTokenValue { get; set; }

        public int Quantity { get; set; }

        public bool IsFree { get; set; }
    }
}
