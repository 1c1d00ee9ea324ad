using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

public class StartupTests
{
	[Fact]
	public void IdentifierSurvivesARestart ()
	{
		Engine.Reset ();
		Engine.DataPath = Directory.CreateTempSubdirectory ().FullName;
		GM.DEBUG = false;
		GM.DEVELOP_FLG = true;	// as the server select sets it
		var first = new identifierData { identifier = "device-1" };
		first.setIdentifier ();

		Engine.Reset ();	// a restart: PlayerPrefs are read again from the device
		Assert.Equal ("device-1", new identifierData ().identifier);
		Assert.DoesNotContain ("device-1", File.ReadAllText (Path.Combine (Engine.DataPath, "PlayerPrefs.json")));
	}
}
