// Stand-in for Firebase (App, Analytics, Realtime Database, Unity.Editor): dependencies answer Available, analytics
// calls are printed, the database is a plain in-memory stand-in whose writes print and whose listeners never fire.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableDisabled, UnavailableInvalid, UnavilableMissing, UnavailablePermission, UnavailableUpdaterequired, UnavailableUpdating, UnavailableOther }

    public sealed class AppOptions
    {
        public Uri DatabaseUrl { get; set; }
    }

    public sealed class FirebaseApp
    {
        public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();
        public AppOptions Options { get; } = new AppOptions();

        /// <summary>
        /// This always answers Available at once, whereas Firebase checks, and on Android may try
        /// to fix, the Google Play services the SDK needs.
        /// </summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string mText;
        public Parameter(string parameterName, string parameterValue) { mText = parameterName + "=" + parameterValue; }
        public Parameter(string parameterName, long parameterValue) { mText = parameterName + "=" + parameterValue; }
        public Parameter(string parameterName, double parameterValue) { mText = parameterName + "=" + parameterValue.ToString(System.Globalization.CultureInfo.InvariantCulture); }
    }

    public static class FirebaseAnalytics
    {
        public const string EventLogin = "login";

        public static void SetAnalyticsCollectionEnabled(bool enabled) => Console.WriteLine("[Firebase] analytics collection " + (enabled ? "enabled" : "disabled"));
        public static void SetUserProperty(string name, string property) => Console.WriteLine("[Firebase] user property " + name + "=" + property);
        public static void LogEvent(string name) => LogEvent(name, Array.Empty<Parameter>());
        public static void LogEvent(string name, string parameterName, string parameterValue) => LogEvent(name, new Parameter(parameterName, parameterValue));
        public static void LogEvent(string name, string parameterName, double parameterValue) => LogEvent(name, new Parameter(parameterName, parameterValue));
        public static void LogEvent(string name, string parameterName, long parameterValue) => LogEvent(name, new Parameter(parameterName, parameterValue));
        public static void LogEvent(string name, string parameterName, int parameterValue) => LogEvent(name, new Parameter(parameterName, parameterValue));
        /// <summary>
        /// Events are only printed, as name=value pairs. Firebase instead hands them to Analytics
        /// for upload.
        /// </summary>
        public static void LogEvent(string name, params Parameter[] parameters) =>
            Console.WriteLine("[Firebase] event " + name + (parameters.Length > 0 ? " " + string.Join(", ", parameters.Select(p => p.mText)) : ""));
    }
}

namespace Firebase.Unity.Editor
{
    public static class FirebaseEditorExtensions
    {
        public static void SetEditorDatabaseUrl(this FirebaseApp app, string databaseUrl) => app.Options.DatabaseUrl = new Uri(databaseUrl);
        public static void SetEditorDatabaseUrl(this FirebaseApp app, Uri databaseUrl) => app.Options.DatabaseUrl = databaseUrl;
    }
}

namespace Firebase.Database
{
    public sealed class DatabaseError
    {
        public string Message { get; internal set; }
    }

    public sealed class ValueChangedEventArgs : EventArgs
    {
        public DatabaseError DatabaseError { get; internal set; }
    }

    public sealed class ChildChangedEventArgs : EventArgs
    {
        public DatabaseError DatabaseError { get; internal set; }
    }

    public class DataSnapshot
    {
        readonly object mValue;
        internal DataSnapshot(object pValue) { mValue = pValue; }
        public object Value => mValue;
        /// <summary>
        /// Value is the object exactly as it was given to SetValueAsync. The real snapshot gives
        /// the database's own types: dictionaries, lists, long, double, bool and string.
        /// </summary>
        public string GetRawJsonValue() => mValue == null ? null : Newtonsoft.Json.JsonConvert.SerializeObject(mValue);
    }

    public sealed class FirebaseDatabase
    {
        internal readonly ConcurrentDictionary<string, object> mValues = new ConcurrentDictionary<string, object>();
        public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();
        public DatabaseReference GetReference(string path) => new DatabaseReference(this, path);
    }

    public class DatabaseReference
    {
        readonly FirebaseDatabase mDatabase;
        readonly string mPath;
        internal DatabaseReference(FirebaseDatabase pDatabase, string pPath) { mDatabase = pDatabase; mPath = pPath; }

        /// <summary>
        /// These events, and ValueChanged below, are never raised. Firebase raises them once with
        /// the current data when a handler is attached, and again on every change.
        /// </summary>
        public event EventHandler<ChildChangedEventArgs> ChildAdded, ChildChanged, ChildMoved, ChildRemoved;
        public event EventHandler<ValueChangedEventArgs> ValueChanged;

        public DatabaseReference Child(string pathString) => new DatabaseReference(mDatabase, mPath + "/" + pathString);

        public Task SetValueAsync(object value)
        {
            Console.WriteLine("[Firebase] database set " + mPath + " = " + value);
            // Values are kept per path string, not as a tree. After writing a/b, reading a gives
            // null, and removing a leaves a/b. The real database works on the whole subtree.
            mDatabase.mValues[mPath] = value;
            return Task.CompletedTask;
        }

        public Task RemoveValueAsync()
        {
            Console.WriteLine("[Firebase] database remove " + mPath);
            mDatabase.mValues.TryRemove(mPath, out _);
            return Task.CompletedTask;
        }

        public Task<DataSnapshot> GetValueAsync() => Task.FromResult(new DataSnapshot(mDatabase.mValues.TryGetValue(mPath, out object v) ? v : null));
    }
}
