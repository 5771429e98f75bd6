using System.Collections.Generic;
using LorroZo.Models;
internal sealed class SounderProfileQuery : ISounderProfileReader {
	public SounderProfileQuery ()
	{
	}
	public List<TrackFileItem> ReadProfiles (string path, string name, GPSSounderProfile profile)
	{
		return HumminbirdFormat.LoadSounderLog (path, name, profile);
	}
}
