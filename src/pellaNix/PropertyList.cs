/*
 * Holds one catalog item's properties as strings keyed by integer field codes, with typed access
 * layered on top. Typed values go in through SetValue, which stores their string form, and come
 * back through GetValue<T>, which parses that string with the type's TypeDescriptor converter. Id,
 * CatalogType and the three name/path properties keep a private cached copy that is loaded from
 * the dictionary on first read and written back on set. The Add*Info helpers put an empty
 * placeholder at the first code of a field area if that code is missing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace jalriRen.pellaNix;

internal class PropertyList
{
    /// <summary>
    /// Every value is stored as a string; a missing key reads back as an empty string or
    /// default(T), never as an exception to the caller.
    /// </summary>
    private readonly Dictionary<int, string> _properties = [];

    public int Count => _properties.Count;
    public bool IsEmpty => _properties.Count == 0;

    private ulong _id;
    public ulong Id
    {
        get
        {
            // Zero means "not loaded yet", so a stored id of 0 is looked up again on every read;
            // after Clear the next read reloads from the dictionary.
            if (_id != 0)
            {
                return _id;
            }

            _id = GetValue<ulong>(w3Consts.W3_FIELD_CATALOG_ID);
            return _id;
        }
        set
        {
            // An equal value skips the dictionary write. Writing the same key through SetValue or
            // the indexer does not refresh this cache.
            if (value == _id)
            {
                return;
            }

            _id = value;
            SetValue(w3Consts.W3_FIELD_CATALOG_ID, value);
        }
    }

    private int _catalogType;
    public int CatalogType
    {
        get
        {
            if (_catalogType != 0)
            {
                return _catalogType;
            }

            _catalogType = GetValue<int>(w3Consts.W3_FIELD_CATALOG_TYPE);
            return _catalogType;
        }
        set
        {
            if (value == _catalogType)
            {
                return;
            }

            _catalogType = value;
            SetValue(w3Consts.W3_FIELD_CATALOG_TYPE, value);
        }
    }

    private string? _commonName;
    public string CommonName
    {
        get
        {
            // An empty cache means "not loaded", so an empty stored name is looked up again on
            // every read.
            if (!string.IsNullOrEmpty(_commonName))
            {
                return _commonName;
            }

            _commonName = GetValue(w3Consts.W3_FIELD_COMMON_NAME);
            return _commonName ?? string.Empty;
        }
        set
        {
            _commonName = value;
            // A null assignment is stored as an empty string, which the getter then treats as
            // unset.
            SetValue(w3Consts.W3_FIELD_COMMON_NAME, value ?? string.Empty);
        }
    }

    private string? _fileName;
    public string FileName
    {
        get
        {
            if (!string.IsNullOrEmpty(_fileName))
            {
                return _fileName;
            }

            _fileName = GetValue(w3Consts.W3_FIELD_FILE_NAME);
            return _fileName ?? string.Empty;
        }
        set
        {
            _fileName = value;
            SetValue(w3Consts.W3_FIELD_FILE_NAME, value ?? string.Empty);
        }
    }

    private string? _filePath;
    public string FilePath
    {
        get
        {
            if (!string.IsNullOrEmpty(_filePath))
            {
                return _filePath;
            }

            _filePath = GetValue(w3Consts.W3_FIELD_FILE_PATH);
            return _filePath ?? string.Empty;
        }
        set
        {
            _filePath = value;
            SetValue(w3Consts.W3_FIELD_FILE_PATH, value ?? string.Empty);
        }
    }

    /// <summary>
    ///     Get property value by key, or empty string if key is missing,
    ///     and can also set property value for key
    /// </summary>
    /// <param name="key">Value key</param>
    public string this[int key]
    {
        get {
            // The dictionary indexer throws KeyNotFoundException for an absent key; it is logged
            // at debug level and the getter falls through to return an empty string.
            try
            {
                return _properties[key];
            }
            catch (KeyNotFoundException ex)
            {
                Logger.WriteLine($"Cannot find property with key = {Convert.ToString(key)}",
                    Logger.Levels.DebugMessage);
                Logger.WriteLine(ex, Logger.Levels.DebugMessage);
            }
            catch (Exception ex)
            {
                Logger.WriteLine($"Unknown exception while trying to retrieve value for key = {Convert.ToString(key)}",
                    Logger.Levels.DebugMessage);
                Logger.WriteLine(ex, Logger.Levels.DebugMessage);
            }

            return string.Empty;
        }
        set => SetValue(key, value);
    }

    public bool HasField(int key)
    {
        return _properties.ContainsKey(key);
    }

    public void Clear()
    {
        // The caches are reset together with the dictionary, so the property getters reload
        // instead of returning values from before the clear.
        _id = 0;
        _catalogType = 0;

        _commonName = string.Empty;
        _fileName = string.Empty;
        _filePath = string.Empty;

        _properties.Clear();
    }

    public string GetValue(int key)
    {
        if (_properties.TryGetValue(key, out string? value))
        {
            return value;
        }

        return string.Empty;
    }

    public T GetValue<T>(int key)
    {
        try
        {
            // Example: a stored "42" read as int gives 42; a missing key gives 0 without logging;
            // "abc" read as int throws inside the converter, is logged by the general catch and
            // also gives 0.
            if (_properties.TryGetValue(key, out string? value))
            {
                return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(value);
            }


            return default;
        }
        catch (KeyNotFoundException ex)
        {
            Logger.WriteLine($"Cannot find property with key = {Convert.ToString(key)}", Logger.Levels.DebugMessage);
            Logger.WriteLine(ex, Logger.Levels.DebugMessage);
            return default;
        }
        catch (Exception ex)
        {
            Logger.WriteLine($"An exception has occurred while trying to retrieve value for key = {Convert.ToString(key)}",
                Logger.Levels.DebugMessage);
            Logger.WriteLine(ex, Logger.Levels.DebugMessage);
            return default;
        }
    }

    public void SetValue<T>(int key, T value)
    {
        // Stores the value's string form; for a null value this becomes an empty string.
        _properties[key] = Convert.ToString(value) ?? string.Empty;
    }

    /// <summary>
    ///     Helper methods: add general needed info fields
    /// </summary>
    public void AddCommonInfo()
    {
        // Code 1 is also W3_FIELD_COMMON_NAME, so the placeholder takes the common-name slot when
        // that key is absent.
        AddInfo(w3Consts.W3_FIELD_COMMON_INFO_FIRST);
    }

    public void AddVolumeInfo()
    {
        AddInfo(w3Consts.W3_FIELD_VOLUME_INFO_FIRST);
    }

    public void AddFileInfo()
    {
        AddInfo(w3Consts.W3_FIELD_FILE_INFO_FIRST);
    }

    public void AddLocationInfo()
    {
        AddInfo(w3Consts.W3_FIELD_LOCATION_INFO_FIRST);
    }

    public void AddUserInfo()
    {
        AddInfo(w3Consts.W3_FIELD_USER_INFO_FIRST);
    }

    public void AddImageInfo()
    {
        AddInfo(w3Consts.W3_FIELD_IMAGE_INFO_FIRST);
    }

    public void AddExifInfo()
    {
        AddInfo(w3Consts.W3_FIELD_EXIF_INFO_FIRST);
    }

    public void AddId3Info()
    {
        AddInfo(w3Consts.W3_FIELD_ID3_INFO_FIRST);
    }

    public void AddPictureInfo()
    {
        AddInfo(w3Consts.W3_FIELD_PICTURE_INFO_FIRST);
    }

    public void AddCustomFieldsInfo()
    {
        AddInfo(w3Consts.W3_FIELD_CUSTOM_FIELDS_FIRST);
    }

    public void AddCatalogInfo()
    {
        // Code 9000 is also W3_FIELD_CATALOG_ID, so the placeholder takes the catalog-id key when
        // it is absent.
        AddInfo(w3Consts.W3_FIELD_CATALOG_INFO_FIRST);
    }

    public void AddIconInfo()
    {
        AddInfo(w3Consts.W3_FIELD_ICON_INFO_FIRST);
    }

    public void AddMediaInfo()
    {
        AddInfo(w3Consts.W3_FIELD_MEDIA_INFO_FIRST);
    }

    /// <summary>
    /// Sets the value for the specified info code if it doesn't already exist.
    /// </summary>
    /// <param name="code">The info code to set the value for.</param>
    private void AddInfo(int code)
    {
        // An existing value is never overwritten, so calling a helper twice, or after real data is
        // loaded, changes nothing.
        if (!HasField(code))
        {
            SetValue(code, string.Empty);
        }
    }
}
