// Stands in for the phone's launcher: finds the activity marked [Activity(MainLauncher = true)] in
// the app's Android head, which is an assembly in the device's folder that references Mono.Android
// (or the assembly --activity-assembly names).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Runtime.Loader;
using Android.App;

namespace DeviceStandIn
{
    static class Launcher
    {
        public static Type FindMainActivity(string activityAssembly)
        {
            var assemblies = activityAssembly != null
                ? new List<Assembly> { LoadFrom(activityAssembly) }
                : HeadAssemblies().ToList();
            var launchers = assemblies.SelectMany(LoadableTypes)
                .Where(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract
                    && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                .ToList();
            if (launchers.Count == 0)
            {
                throw new InvalidOperationException(activityAssembly != null
                    ? "no [Activity(MainLauncher = true)] activity in " + activityAssembly
                    : "no app installed: no assembly in " + AppContext.BaseDirectory
                      + " has an [Activity(MainLauncher = true)] activity (build with the Android head, or give --activity-assembly)");
            }
            // Two or more activities marked MainLauncher make the stub throw, whereas Android
            // accepts several activities with the launcher intent filter and shows each as its own
            // entry in the launcher.
            if (launchers.Count > 1)
                throw new InvalidOperationException("more than one launcher activity: " + string.Join(", ", launchers.Select(t => t.FullName)));
            return launchers[0];
        }

        // An assembly given by path; what it references is looked for beside it when the device
        // does not have it.
        static Assembly LoadFrom(string path)
        {
            var full = Path.GetFullPath(path);
            var folder = Path.GetDirectoryName(full);
            AssemblyLoadContext.Default.Resolving += (context, name) =>
            {
                var candidate = Path.Combine(folder, name.Name + ".dll");
                return File.Exists(candidate) ? context.LoadFromAssemblyPath(candidate) : null;
            };
            return AssemblyLoadContext.Default.LoadFromAssemblyPath(full);
        }

        static IEnumerable<Assembly> HeadAssemblies()
        {
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                if (ReferencesMonoAndroid(file))
                    yield return Assembly.Load(AssemblyName.GetAssemblyName(file));
            }
        }

        static bool ReferencesMonoAndroid(string file)
        {
            try
            {
                using (var stream = File.OpenRead(file))
                using (var pe = new PEReader(stream))
                {
                    if (!pe.HasMetadata)
                        return false;
                    var metadata = pe.GetMetadataReader();
                    if (!metadata.IsAssembly)
                        return false;
                    return metadata.AssemblyReferences
                        .Select(h => metadata.GetString(metadata.GetAssemblyReference(h).Name))
                        .Contains("Mono.Android");
                }
            }
            catch (BadImageFormatException)
            {
                return false;
            }
        }

        static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
