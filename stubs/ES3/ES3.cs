// Stand-in for Easy Save 3's ES3: typed values saved by key as JSON in files under Application.persistentDataPath, with an in-memory cache per file.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using UnityEngine;

public static class ES3
{
	public enum Location
	{
		File,
		Cache
	}

	public enum EncryptionType
	{
		None,
		AES
	}

	// A file's values held in memory; "changed" names the keys saved or deleted since it was loaded or stored.
	class CachedFile
	{
		public Dictionary<string, JsonElement> values;
		public readonly HashSet<string> changed = new HashSet<string>();
	}

	static readonly Dictionary<string, CachedFile> caches = new Dictionary<string, CachedFile>();

	// Like Unity's serializer: public fields only (so Vector3.normalized and the like are left out).
	static readonly JsonSerializerOptions options = new JsonSerializerOptions
	{
		IncludeFields = true,
		NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
		TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } }
	};

	static ES3()
	{
		Engine.OnReset += caches.Clear;
	}

	static void FieldsOnly(JsonTypeInfo info)
	{
		if (info.Kind != JsonTypeInfoKind.Object)
			return;
		for (int i = info.Properties.Count - 1; i >= 0; i--)
			if (!(info.Properties[i].AttributeProvider is FieldInfo))
				info.Properties.RemoveAt(i);
	}

	public static void Save<T>(string key, T value)
	{
		Save(key, value, new ES3Settings());
	}

	public static void Save<T>(string key, T value, string filePath)
	{
		Save(key, value, new ES3Settings(filePath));
	}

	public static void Save<T>(string key, T value, ES3Settings settings)
	{
		Set(settings, key, JsonSerializer.SerializeToElement(value, value?.GetType() ?? typeof(T), options));
	}

	public static T Load<T>(string key, ES3Settings settings)
	{
		Dictionary<string, JsonElement> values = Values(settings);
		if (values == null)
			throw new FileNotFoundException("File \"" + settings.FullPath + "\" could not be found.");
		if (!values.TryGetValue(key, out JsonElement value))
			throw new KeyNotFoundException("Key \"" + key + "\" was not found in file \"" + settings.FullPath + "\".");
		return value.Deserialize<T>(options);
	}

	public static T Load<T>(string key, string filePath)
	{
		return Load<T>(key, new ES3Settings(filePath));
	}

	public static T Load<T>(string key, T defaultValue)
	{
		return Load(key, defaultValue, new ES3Settings());
	}

	public static T Load<T>(string key, string filePath, T defaultValue)
	{
		return Load(key, defaultValue, new ES3Settings(filePath));
	}

	public static T Load<T>(string key, T defaultValue, ES3Settings settings)
	{
		return KeyExists(key, settings) ? Load<T>(key, settings) : defaultValue;
	}

	// Sets the public fields of an existing object from the saved value.
	public static void LoadInto<T>(string key, T obj, ES3Settings settings) where T : class
	{
		object loaded = Load<T>(key, settings);
		foreach (FieldInfo field in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			field.SetValue(obj, field.GetValue(loaded));
	}

	public static bool KeyExists(string key)
	{
		return KeyExists(key, new ES3Settings());
	}

	public static bool KeyExists(string key, string filePath)
	{
		return KeyExists(key, new ES3Settings(filePath));
	}

	public static bool KeyExists(string key, ES3Settings settings)
	{
		Dictionary<string, JsonElement> values = Values(settings);
		return values != null && values.ContainsKey(key);
	}

	public static void DeleteKey(string key, ES3Settings settings)
	{
		Set(settings, key, null);
	}

	public static string[] GetKeys(string filePath)
	{
		ES3Settings settings = new ES3Settings(filePath);
		Dictionary<string, JsonElement> values = Values(settings);
		if (values == null)
			throw new FileNotFoundException("File \"" + settings.FullPath + "\" could not be found.");
		return values.Keys.ToArray();
	}

	public static bool FileExists()
	{
		return FileExists(new ES3Settings());
	}

	public static bool FileExists(string filePath)
	{
		return FileExists(new ES3Settings(filePath));
	}

	public static bool FileExists(ES3Settings settings)
	{
		return settings.location == Location.Cache ? caches.ContainsKey(settings.FullPath) : File.Exists(settings.FullPath);
	}

	public static void DeleteFile()
	{
		DeleteFile(new ES3Settings());
	}

	public static void DeleteFile(string filePath)
	{
		DeleteFile(new ES3Settings(filePath));
	}

	// The cache location drops the cached copy; the file location deletes the file and any cached copy of it.
	public static void DeleteFile(ES3Settings settings)
	{
		if (settings.location == Location.File)
			File.Delete(settings.FullPath);
		caches.Remove(settings.FullPath);
	}

	// Loads the default file into the cache (pending changes are dropped).
	public static void CacheFile()
	{
		string path = new ES3Settings().FullPath;
		caches[path] = new CachedFile { values = Read(path) ?? new Dictionary<string, JsonElement>() };
	}

	// Writes the keys saved or deleted in the default file's cache to the file; its other keys stay as they are.
	public static void StoreCachedFile()
	{
		string path = new ES3Settings().FullPath;
		if (!caches.TryGetValue(path, out CachedFile cache) || cache.changed.Count == 0)
			return;
		Dictionary<string, JsonElement> file = Read(path) ?? new Dictionary<string, JsonElement>();
		foreach (string key in cache.changed)
		{
			if (cache.values.TryGetValue(key, out JsonElement value))
				file[key] = value;
			else
				file.Remove(key);
		}
		Write(path, file);
		cache.changed.Clear();
	}

	// The values of a settings' file: the cached copy (loaded on first use) or what is on disk (null if no file).
	static Dictionary<string, JsonElement> Values(ES3Settings settings)
	{
		string path = settings.FullPath;
		if (settings.location == Location.File)
			return Read(path);
		if (!caches.TryGetValue(path, out CachedFile cache))
			caches[path] = cache = new CachedFile { values = Read(path) ?? new Dictionary<string, JsonElement>() };
		return cache.values;
	}

	// Saves (value not null) or deletes a key. The file location writes at once and keeps a cached copy in step where it has no pending change.
	static void Set(ES3Settings settings, string key, JsonElement? value)
	{
		string path = settings.FullPath;
		if (settings.location == Location.Cache)
		{
			Dictionary<string, JsonElement> values = Values(settings);
			Put(values, key, value);
			caches[path].changed.Add(key);
			return;
		}
		Dictionary<string, JsonElement> file = Read(path);
		if (file == null && value == null)
			return;
		file ??= new Dictionary<string, JsonElement>();
		Put(file, key, value);
		Write(path, file);
		if (caches.TryGetValue(path, out CachedFile cache) && !cache.changed.Contains(key))
			Put(cache.values, key, value);
	}

	static void Put(Dictionary<string, JsonElement> values, string key, JsonElement? value)
	{
		if (value.HasValue)
			values[key] = value.Value;
		else
			values.Remove(key);
	}

	static Dictionary<string, JsonElement> Read(string path)
	{
		return File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)) : null;
	}

	static void Write(string path, Dictionary<string, JsonElement> values)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, JsonSerializer.Serialize(values));
	}
}
