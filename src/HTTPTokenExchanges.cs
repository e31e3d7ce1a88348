/*
 * Public-field records: one exchange entry, a response listing many entries, and a response
 * holding a single entry.
 */
using System;
using System.Collections.Generic;

public class TransactionExchange {
    public String transaction_id;
    public String exchange_option_type;
    public String exchange_option_identifier;
    public double brarolin_value;
    /// <summary>
    /// Both this and brarolin_value are double, so fractional amounts fit.
    /// </summary>
    public double quantity;
    public bool is_free;
    public String segregation;
}

public class HTTPGetUnfulfilledExchangesResponse {
    public float execution_time;
    public bool success;
    public List<TransactionExchange> exchanges;
}

public class HTTPFulfilledExchangesResponse {
    public float execution_time;
    public bool success;
    public TransactionExchange exchange;
}
