/// <summary>
/// Delegate type for a void callback that receives one int challenge number.
/// </summary>
public delegate void FormatFunction(int challenge_number);
