using System;
using System.Linq;
using System.Reflection;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Creates the view controller that a class attribute marks for a model: the first concrete subclass of
    /// TController in this assembly carrying a TAttribute that matches the model, else the one carrying the default's
    /// TAttribute (a model no class is marked for gets the default's controller). The controller is built with
    /// the model when it has a constructor taking it, else with the current engine and the model when it has
    /// a constructor taking both, else with its parameterless constructor; null when no class is marked for either.
    /// </summary>
    public class ViewControllerFactory<TController, TAttribute, TModel> where TController : class where TAttribute : Attribute
    {
        private static Type[] types;
        private readonly Func<TAttribute, TModel, bool> matches;
        private readonly Func<TAttribute, bool> byDefault;

        public ViewControllerFactory(Func<TAttribute, TModel, bool> matches, Func<TAttribute, bool> byDefault = null)
        {
            this.matches = matches;
            this.byDefault = byDefault;
        }

        private static Type[] Types => types ??= typeof(TController).Assembly.GetTypes()
            .Where(t => !t.IsAbstract && typeof(TController).IsAssignableFrom(t))
            .ToArray();

        public TController CreateController(TModel model)
        {
            if (model == null)
            {
                return null;
            }

            var type = Types.FirstOrDefault(t => t.GetCustomAttributes<TAttribute>(false).Any(a => matches(a, model)))
                ?? Types.FirstOrDefault(t => byDefault != null && t.GetCustomAttributes<TAttribute>(false).Any(byDefault));

            if (type == null)
            {
                return null;
            }

            var withModel = type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType.IsInstanceOfType(model));

            if (withModel != null)
            {
                return (TController)withModel.Invoke(new object[] { model });
            }

            var withEngine = type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == 2 && c.GetParameters()[0].ParameterType == typeof(Managers.ConnectionEngine) && c.GetParameters()[1].ParameterType.IsInstanceOfType(model));

            return (TController)(withEngine != null ? withEngine.Invoke(new object[] { Managers.EngineCurrencyManager.CurrentUIEngine, model }) : Activator.CreateInstance(type));
        }
    }
}
