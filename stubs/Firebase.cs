// Stand-in for the Firebase Realtime Database client and service: a working JSON tree kept in one
// file that every process on this machine shares, so that two copies of the game meet. The file is
// FIREBASE_DATABASE_FILE, else firebase-database.json in the system's temp folder; each call reads
// or rewrites it under an exclusive lock.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace Firebase.Database
{
    public class FirebaseDatabase
    {
        public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();

        public DatabaseReference RootReference { get; } = new DatabaseReference(new string[0]);
    }

    public class DatabaseReference
    {
        readonly string[] path;

        internal DatabaseReference(string[] path) => this.path = path;

        /// <summary>A '/' in pathString makes more levels.</summary>
        public DatabaseReference Child(string pathString) => new DatabaseReference(path.Concat(Levels(pathString)).ToArray());

        /// <summary>Replaces the value here; a JSON array is stored as an object keyed "0", "1", ...</summary>
        public Task SetRawJsonValueAsync(string jsonValue)
        {
            var value = Stored(JsonNode.Parse(jsonValue));
            Use(root =>
            {
                var parent = root;
                foreach (var level in path.SkipLast(1))
                    parent = parent[level] as JsonObject ?? (JsonObject)(parent[level] = new JsonObject());
                parent[path.Last()] = value;
                return true;
            });
            return Task.CompletedTask;
        }

        public Task<DataSnapshot> GetValueAsync()
        {
            JsonNode node = null;
            Use(root =>
            {
                node = DataSnapshot.Walk(root, path);
                return false;
            });
            return Task.FromResult(new DataSnapshot(path.LastOrDefault(), node));
        }

        internal static string[] Levels(string pathString) => pathString.Split('/', StringSplitOptions.RemoveEmptyEntries);

        static JsonNode Stored(JsonNode node) => node switch
        {
            JsonArray array => new JsonObject(array.Select((item, i) => KeyValuePair.Create(i.ToString(), Stored(item)))),
            JsonObject obj => new JsonObject(obj.Select(p => KeyValuePair.Create(p.Key, Stored(p.Value)))),
            _ => node?.DeepClone()
        };

        /// <summary>Reads the tree under the file's lock and writes it back when change returns true.</summary>
        static void Use(Func<JsonObject, bool> change)
        {
            var file = Environment.GetEnvironmentVariable("FIREBASE_DATABASE_FILE") ?? Path.Combine(Path.GetTempPath(), "firebase-database.json");
            while (true)
            {
                FileStream stream;
                try
                {
                    stream = new FileStream(file, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException) when (File.Exists(file))
                {
                    Thread.Sleep(2);
                    continue;
                }
                using (stream)
                {
                    var text = new byte[stream.Length];
                    stream.ReadExactly(text);
                    var root = text.Length == 0 ? new JsonObject() : JsonNode.Parse(text).AsObject();
                    if (change(root))
                    {
                        stream.SetLength(0);
                        stream.Write(JsonSerializer.SerializeToUtf8Bytes(root));
                    }
                    return;
                }
            }
        }
    }

    public class DataSnapshot
    {
        readonly JsonNode node;

        internal DataSnapshot(string key, JsonNode node)
        {
            Key = key;
            this.node = node;
        }

        public string Key { get; }

        /// <summary>Null where nothing is stored; string, bool, long or double for a leaf; a dictionary for an object.</summary>
        public object Value => Plain(node);

        public IEnumerable<DataSnapshot> Children => node is JsonObject obj
            ? obj.Select(p => new DataSnapshot(p.Key, p.Value)).ToList()
            : new List<DataSnapshot>();

        public DataSnapshot Child(string path) => new DataSnapshot(DatabaseReference.Levels(path).LastOrDefault(), Walk(node, DatabaseReference.Levels(path)));

        internal static JsonNode Walk(JsonNode node, IEnumerable<string> path) =>
            path.Aggregate(node, (n, level) => n is JsonObject obj ? obj[level] : null);

        static object Plain(JsonNode node) => node switch
        {
            JsonObject obj => obj.ToDictionary(p => p.Key, p => Plain(p.Value)),
            JsonValue value => value.GetValueKind() switch
            {
                JsonValueKind.String => value.GetValue<string>(),
                JsonValueKind.True => true,
                JsonValueKind.False => false,
                _ => value.TryGetValue(out long whole) ? (object)whole : value.GetValue<double>()
            },
            _ => null
        };
    }
}
