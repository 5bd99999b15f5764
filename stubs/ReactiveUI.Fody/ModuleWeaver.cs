// Stand-in for ReactiveUI.Fody's weaver, which is not served: gives each auto-property marked
// [Reactive] in a ReactiveObject a setter that raises PropertyChanged through RaiseAndSetIfChanged.
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;

namespace ReactiveUI.Fody
{
    /// <summary>
    /// Rewrites the setters of the [Reactive] properties of the assembly being built.
    /// </summary>
    public sealed class ModuleWeaver : BaseModuleWeaver
    {
        /// <summary>
        /// Only properties marked [Reactive] are rewritten here. ReactiveUI.Fody's weaver also
        /// weaves [ObservableAsProperty] properties, which this stub leaves as they are.
        /// </summary>
        public override void Execute()
        {
            var raise = FindTypeDefinition("ReactiveUI.IReactiveObjectExtensions").Methods
                        .Single(method => method.Name == "RaiseAndSetIfChanged");

            foreach (var type in ModuleDefinition.GetTypes().Where(IsReactiveObject))
            {
                foreach (var property in type.Properties.Where(property => property.CustomAttributes
                             .Any(attribute => attribute.AttributeType.FullName == "ReactiveUI.Fody.Helpers.ReactiveAttribute")))
                {
                    var field = type.Fields.SingleOrDefault(candidate => candidate.Name == $"<{property.Name}>k__BackingField");
                    if (field == null || property.SetMethod == null)
                    {
                        WriteError($"{type.FullName}.{property.Name} is [Reactive] but not an auto-property with a setter");
                        continue;
                    }

                    var call = new GenericInstanceMethod(ModuleDefinition.ImportReference(raise));
                    call.GenericArguments.Add(type);
                    call.GenericArguments.Add(property.PropertyType);

                    var setter = property.SetMethod;
                    setter.Body.Instructions.Clear();
                    setter.DebugInformation.SequencePoints.Clear();
                    var il = setter.Body.GetILProcessor();
                    il.Emit(OpCodes.Ldarg_0);
                    il.Emit(OpCodes.Ldarg_0);
                    il.Emit(OpCodes.Ldflda, field);
                    il.Emit(OpCodes.Ldarg_1);
                    il.Emit(OpCodes.Ldstr, property.Name);
                    il.Emit(OpCodes.Call, call);
                    il.Emit(OpCodes.Pop);
                    il.Emit(OpCodes.Ret);
                }
            }
        }

        public override IEnumerable<string> GetAssembliesForScanning()
        {
            yield return "ReactiveUI";
        }

        private static bool IsReactiveObject(TypeDefinition type)
        {
            for (var current = type; current != null; current = current.BaseType?.Resolve())
            {
                if (current.FullName == "ReactiveUI.ReactiveObject")
                    return true;
            }

            return false;
        }
    }
}
