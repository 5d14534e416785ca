using System;
using System.IO;
using System.Reflection;
using UnityEngine.StandIn;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Gives each test what a fresh start of the game has: the built Resources folder, an empty data folder,
/// an empty scene and the statics (singletons, hooks) of the game as the runtime first sets them.
/// </summary>
public static class TestWorld
{
    /// <summary>keepDataFolder: a restart on the data of an earlier Fresh() (its return value).</summary>
    public static string Fresh(string keepDataFolder = null)
    {
        Player.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        string dir = keepDataFolder ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Player.DataPath = dir;
        Environment.SetEnvironmentVariable("GIFT_SERVER_URL", null);
        Player.Reset();
        ResetStatics(Assembly.Load("Game"), null);
        ResetStatics(typeof(Player).Assembly, new[] { "UnityEngine", "DG", "Spine", "SuperScrollView", "GameServerStandIn", "LitJson" });
        return dir;
    }

    /// <summary>A new process would run each type's static initializer again: this does the same in place.</summary>
    private static void ResetStatics(Assembly assembly, string[] keepNamespaces)
    {
        var types = new System.Collections.Generic.List<Type>();
        foreach (Type t in assembly.GetTypes())
        {
            if (keepNamespaces != null && t.Namespace != null && Array.Exists(keepNamespaces, n => t.Namespace == n || t.Namespace.StartsWith(n + ".")))
                continue;
            if (!t.IsGenericTypeDefinition)
                types.Add(t);
            for (Type b = t.BaseType; b != null; b = b.BaseType)
                if (b.IsGenericType && !b.IsGenericTypeDefinition && b.Assembly == assembly && !types.Contains(b))
                    types.Add(b);
        }
        foreach (Type t in types)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsLiteral && !f.IsInitOnly)
                    f.SetValue(null, null);
        foreach (Type t in types)
        {
            if (t.TypeInitializer == null) continue;
            // ConstructorInfo.Invoke does not run a static constructor twice; a call emitted in IL does.
            var rerun = new System.Reflection.Emit.DynamicMethod("rerun", null, Type.EmptyTypes, t.Module, true);
            var il = rerun.GetILGenerator();
            il.Emit(System.Reflection.Emit.OpCodes.Call, t.TypeInitializer);
            il.Emit(System.Reflection.Emit.OpCodes.Ret);
            try { rerun.Invoke(null, null); }
            catch (Exception) { }
        }
    }
}
