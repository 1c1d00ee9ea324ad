// Stands in for the GCM push-notification plug-in: Register registers at once with a made-up id and reports it.
using System;

public static class GCM
{
	static string registrationId;
	static Action<string> registeredCallback;

	public static void Initialize ()
	{
	}

	public static bool IsRegistered ()
	{
		return registrationId != null;
	}

	public static string GetRegistrationId ()
	{
		return registrationId;
	}

	public static void SetRegisteredCallback (Action<string> callback)
	{
		registeredCallback = callback;
	}

	public static void Register (params string[] senderIds)
	{
		registrationId = "standin-gcm-registration-id";
		if (registeredCallback != null) registeredCallback(registrationId);
	}
}
