/// <summary>
/// Callback signature that receives an EDayTime value and returns nothing.
/// </summary>
public delegate void TimeOfDayHandler(EDayTime eDayTime);
