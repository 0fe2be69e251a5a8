/// <summary>
/// Four values: None first, then Upper, Normal and Lower, in that order.
/// </summary>
public enum StanceType { None, Upper, Normal, Lower }
