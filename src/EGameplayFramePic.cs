/*
 * Declares an enum with four named integer constants.
 */
using System.Xml.Serialization;

/// <summary>
/// Members without a value keep counting, so WinningResPanel is 2 and TimeDial is 3.
/// </summary>
public enum EGameplayFramePic { Resources=0, Troops=1, WinningResPanel, TimeDial};	
