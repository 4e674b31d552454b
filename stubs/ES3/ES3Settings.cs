// Stand-in for Easy Save 3's ES3Settings: the file a call uses (relative to Application.persistentDataPath) and its location (file or cache).
using System;
using System.IO;
using UnityEngine;

public class ES3Settings
{
	public static ES3Settings defaultSettings = new ES3Settings("SaveFile.es3", ES3.Location.File);

	public ES3.Location location;
	readonly string path;

	static ES3Settings()
	{
		Engine.OnReset += () => defaultSettings = new ES3Settings("SaveFile.es3", ES3.Location.File);
	}

	ES3Settings(string path, ES3.Location location)
	{
		this.path = path;
		this.location = location;
	}

	// Settings not given are taken from defaultSettings.
	public ES3Settings() : this(defaultSettings.path, defaultSettings.location)
	{
	}

	public ES3Settings(params ES3.Location[] locations) : this()
	{
		Apply(locations);
	}

	public ES3Settings(params Enum[] settings) : this()
	{
		Apply(settings);
	}

	// Other settings (encryption, a null ES3Settings) are accepted and have no effect: files are written as plain JSON.
	public ES3Settings(string path, params object[] settings) : this(path, defaultSettings.location)
	{
		Apply(settings);
	}

	void Apply(Array settings)
	{
		if (settings == null)
			return;
		// Only Location is applied; Easy Save 3 also honours Directory and Format.
		foreach (object setting in settings)
			if (setting is ES3.Location l)
				location = l;
	}

	internal string FullPath => Path.Combine(Application.persistentDataPath, path);
}
