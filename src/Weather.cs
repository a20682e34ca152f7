/// <summary>
/// Converts between the weather enum and its name; an unknown enum value gives an empty string and
/// an unknown string gives Sunny.
/// </summary>
public static class Weather
{
	public enum _Weather {
		Sunny,
		Rain
	}
	
	public static string GiveWeatherStringFor( Weather._Weather w )
	{
		switch( w )
		{
			case Weather._Weather.Sunny:
			return "Sunny";
			
			case Weather._Weather.Rain:
			return "Rain";
		}
		return string.Empty;
	}
	
	public static Weather._Weather GiveWeatherFor( string w )
	{
		switch( w )
		{
			case "Sunny":
				return Weather._Weather.Sunny;
			
			case "Rain":
				return Weather._Weather.Rain;
		}
		return Weather._Weather.Sunny;
	}
}
