using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Gtk;

namespace Client
{
    public abstract class ViewFactory<T, A, M> where T : Widget where A : Attribute
    {
        private static readonly Type[] typeCache;

        static ViewFactory()
        {
            // The scan runs once per closed generic type, so every factory sharing the same T
            // shares one cache of Widget subclasses, filled from the assemblies loaded at that
            // moment.
            typeCache = SearchTypes(typeof(T)).ToArray();
        }

        public abstract T Create(M model, params object[] args);

        /// <summary>
        /// Shorthand for matching with no constructor arguments, which needs a parameterless
        /// constructor on the found type.
        /// </summary>
        public T Create(Func<object, bool> predicate)
        {
            return Create(predicate, Array.Empty<object>());
        }

        protected T Create(Func<object, bool> predicate, params object[] args)
        {
            // Only the first type whose attribute satisfies the predicate is used, so if several
            // editors claim the same target, assembly and type order decides.
            var type = typeCache.FirstOrDefault(t =>
                t.GetCustomAttributes(typeof(A), false).Any(predicate)
            );

            if (type == null)
            {
                return null;
            }

            try
            {
                // Activator needs an exact positional match; any failure, including one thrown
                // inside the constructor itself, falls through to the matching below.
                return (T)Activator.CreateInstance(type, args);
            }
            catch (Exception)
            {
                // Try to find the correct constructor using named parameters
                var constructors = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance | BindingFlags.OptionalParamBinding).Where(ctor => ctor.GetParameters().Length >= args.Length).ToArray();
                
                foreach(var ctor in constructors)
                {
                    var parameterInfoArray = ctor.GetParameters();
                    var validArgs = new List<object>();

                    // Iterate over the parameters in the order they appear in the constructor
                    // and check if the valid args contains an argument of the correct type
                    foreach (var parameterInfo in parameterInfoArray)
                    {
                        if (validArgs.Count(v => v != Type.Missing) == args.Length)
                        {
                            break;
                        }
                        else
                        {
                            // Each parameter takes the first unused argument whose runtime type
                            // equals the parameter type exactly; a null argument would throw here,
                            // and a derived type never matches.
                            var arg = args.FirstOrDefault(arg => validArgs.Count(v => Equals(v, arg)) < args.Count(a => Equals(a, arg)) && arg.GetType() == parameterInfo.ParameterType);

                            if (arg != null)
                            {
                                validArgs.Add(arg);
                            }
                            else if (parameterInfo.IsOptional)
                            {
                                validArgs.Add(Type.Missing);
                            }
                            else
                            {
                                break;
                            }
                        }
                    }

                    // If there are not enough parameters to call the constructor, we check if
                    // the remaining arguments are optional.
                    if (validArgs.Count <= ctor.GetParameters().Length)
                    {
                        // Binding succeeds only if every parameter after the last filled one is
                        // optional; an optional gap in the middle is already filled with
                        // Type.Missing above.
                        if (parameterInfoArray.Skip(validArgs.Count).All(p => p.IsOptional))
                        {
                            // Type.Missing tells Invoke to use each optional parameter's default
                            // value.
                            validArgs.AddRange(Enumerable.Repeat(Type.Missing, ctor.GetParameters().Length - validArgs.Count));
                            return (T)ctor.Invoke(validArgs.ToArray());
                        }
                    }
                }
                
                //Rethrow the exception if no valid constructor has been found
                throw;
            }
        }
        
        private static IEnumerable<Type> SearchTypes(Type subclassOf)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (var type in GetTypes(assembly))
                {
                    // It is important to verify on isSubclassOf first. This method is used for execution
                    // performance (see: https://stackoverflow.com/a/24922492).
                    if (type.IsSubclassOf(typeof(T)))
                    {
                        yield return type;
                    }
                }
            }
        }

        internal static IEnumerable<Type> GetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // Keeps the types that did load when some in the assembly fail, instead of losing
                // the whole assembly.
                return e.Types.Where(t => t != null);
            }
        }
    }
}
