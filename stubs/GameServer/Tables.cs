// Plain stand-in for the game's server, not the real server: its data tables, read from data/*.json (every value
// a string). The nine client tables are also served as base64 of gzip of their JSON array, as FileTool.UnZip reads them.
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>One table row: column name to string value.</summary>
    public class Row : Dictionary<string, string>
    {
        public string S(string key)
        {
            string v;
            return TryGetValue(key, out v) ? v : "";
        }

        /// <summary>The column as a number; 0 when missing or not a number.</summary>
        public int I(string key)
        {
            int n;
            return int.TryParse(S(key), out n) ? n : 0;
        }

        public double D(string key)
        {
            double n;
            return double.TryParse(S(key), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out n) ? n : 0;
        }
    }

    public class Tables
    {
        /// <summary>The tables that the client downloads (GameData.initGameData), in its reading order.</summary>
        public static readonly string[] ClientTables = { "Spell", "Banquet", "Blueprint", "Card", "Equipment", "Map", "Quests", "Skin", "Dialog" };
        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private static readonly Dictionary<string, string> KeyColumn = new Dictionary<string, string>
        {
            { "Spell", "spellid" }, { "Banquet", "type" }, { "Blueprint", "blueprintid" }, { "Card", "cardid" },
            { "Equipment", "equipmentid" }, { "Map", "mapid" }, { "Quests", "questsid" }, { "Skin", "skinid" },
            { "EnemyData", "enemyid" }, { "Stage", "mapitemid" }, { "Codes", "key" }, { "QuestCond", "questsid" },
            { "Accounts", "u" }, { "News", "newsid" },
        };

        private readonly string dir;
        private readonly Dictionary<string, List<Row>> rows = new Dictionary<string, List<Row>>();
        private readonly Dictionary<string, Dictionary<string, Row>> index = new Dictionary<string, Dictionary<string, Row>>();
        private readonly Dictionary<string, byte[]> served = new Dictionary<string, byte[]>();
        private Row settings = new Row();

        public Tables(string dir)
        {
            this.dir = dir;
            foreach (string file in Directory.GetFiles(dir, "*.json"))
            {
                Load(Path.GetFileNameWithoutExtension(file));
            }
        }

        /// <summary>(Re)reads one table from its file; false when there is no such file.</summary>
        public bool Load(string name)
        {
            string file = Path.Combine(dir, name + ".json");
            if (name.IndexOfAny(new[] { '/', '\\', '.' }) >= 0 || !File.Exists(file))
            {
                return false;
            }
            JsonNode node = JsonNode.Parse(File.ReadAllText(file, Encoding.UTF8), null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });
            if (node is JsonObject)
            {
                settings = ToRow((JsonObject)node);
                return true;
            }
            List<Row> list = node.AsArray().Select(n => ToRow(n.AsObject())).ToList();
            rows[name] = list;
            string key;
            if (KeyColumn.TryGetValue(name, out key))
            {
                index[name] = list.ToDictionary(r => r.S(key));
            }
            if (ClientTables.Contains(name))
            {
                MemoryStream gz = new MemoryStream();
                using (GZipStream z = new GZipStream(gz, CompressionLevel.Optimal))
                {
                    byte[] json = Encoding.UTF8.GetBytes(node.ToJsonString(Json));
                    z.Write(json, 0, json.Length);
                }
                served[name] = Encoding.ASCII.GetBytes(Convert.ToBase64String(gz.ToArray()));
            }
            return true;
        }

        private static Row ToRow(JsonObject o)
        {
            Row row = new Row();
            foreach (KeyValuePair<string, JsonNode> kv in o)
            {
                string s;
                row[kv.Key] = kv.Value is JsonValue && ((JsonValue)kv.Value).TryGetValue(out s) ? s : kv.Value == null ? "" : kv.Value.ToJsonString();
            }
            return row;
        }

        public string Setting(string key)
        {
            return settings.S(key);
        }

        public List<Row> All(string table)
        {
            List<Row> list;
            return rows.TryGetValue(table, out list) ? list : new List<Row>();
        }

        /// <summary>The row with that id, or null.</summary>
        public Row Get(string table, string id)
        {
            Dictionary<string, Row> d;
            Row r;
            return id != null && index.TryGetValue(table, out d) && d.TryGetValue(id, out r) ? r : null;
        }

        /// <summary>The bytes served for a client table, or null.</summary>
        public byte[] Served(string name)
        {
            byte[] b;
            return served.TryGetValue(name, out b) ? b : null;
        }

        /// <summary>Upper-case hex MD5 of the served bytes, as the client computes it from its saved copy.</summary>
        public string Md5(string name)
        {
            return Convert.ToHexString(MD5.HashData(served[name]));
        }
    }
}
