/*
 * Gives each row type a JSON table, a JSON object of rows by key, in a file named after the type.
 * The table is read on a thread-pool thread the first time it is asked for, and the cached
 * JsonData is then served until Clear. HelloDBManager picks one row by key and converts it to T,
 * or gives default(T) when the key is absent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using LitJson;

// The local data tables: /AutoGen/DB/<Type>.json, a JSON object of rows by key, from the update folder or the app's own files.
public class HelloDB
{
    private Dictionary<Type, JsonData> _Tables = new Dictionary<Type, JsonData>();

    public async Task<JsonData> GetTableAsync(Type type)
    {
        if (!_Tables.ContainsKey(type))
        {
            string file = HelloTUnitySingleton<HelloResource>.Ins.GetFile(HelloConfig.DBFilePath, "/" + type.Name + ".json");
            string text = await Task.Run(() => File.ReadAllText(file));
            _Tables[type] = JsonMapper.ToObject(text);
        }
        return _Tables[type];
    }

    public void Clear()
    {
        _Tables.Clear();
    }
}

public static class HelloDBManager
{
    public static async Task<T> GetDataAsync<T>(string key)
    {
        JsonData table = await HelloTSingleton<HelloDB>.Ins.GetTableAsync(typeof(T));
        if (!table.ContainsKey(key))
            return default(T);
        return ES3.Deserialize<T>(Encoding.UTF8.GetBytes(table[key].ToJson()));
    }
}
