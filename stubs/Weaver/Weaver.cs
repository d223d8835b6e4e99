// Stand-in for Mirror's weaver: a build step that rewrites Game.dll once it is compiled (src/Game.csproj runs it).
// Each [Command], [ClientRpc] and [TargetRpc] method gets a prologue that hands the call, with its arguments, to
// Mirror.RemoteCalls.RemoteProcedureCalls.Intercept (stubs/Mirror/RemoteCalls.cs), which sends it over the network
// and skips the body, or lets the body run where the call arrives. Each [Server] method gets a guard that returns
// at once unless a server is active. Mono.Cecil reads and writes the assembly and its symbols.
using System;
using System.IO;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

static class Weaver
{
    const string Marker = "MirrorWoven";

    static int Main(string[] args)
    {
        string path = args[0];
        var resolver = new DefaultAssemblyResolver();
        resolver.AddSearchDirectory(Path.GetDirectoryName(path));
        using ModuleDefinition module = ModuleDefinition.ReadModule(path,
            new ReaderParameters { ReadWrite = true, ReadSymbols = true, AssemblyResolver = resolver });
        if (module.Types.Any(t => t.Name == Marker)) return 0;

        AssemblyNameReference stubs = module.AssemblyReferences.First(a => a.Name == "Stubs");
        var calls = new TypeReference("Mirror.RemoteCalls", "RemoteProcedureCalls", module, stubs);
        var handle = new TypeReference("System", "RuntimeMethodHandle", module, module.TypeSystem.CoreLibrary, true);
        MethodReference intercept = Method(calls, "Intercept", module.TypeSystem.Boolean,
            new TypeReference("Mirror", "NetworkBehaviour", module, stubs), handle, new ArrayType(module.TypeSystem.Object));
        MethodReference serverActive = Method(calls, "ServerActive", module.TypeSystem.Boolean, handle);

        int woven = 0;
        foreach (MethodDefinition method in module.GetTypes().SelectMany(t => t.Methods).Where(m => m.HasBody).ToList())
        {
            string kind = method.CustomAttributes.Select(a => a.AttributeType.FullName).FirstOrDefault(n =>
                n == "Mirror.CommandAttribute" || n == "Mirror.ClientRpcAttribute" || n == "Mirror.TargetRpcAttribute" || n == "Mirror.ServerAttribute");
            if (kind == null) continue;
            MethodBody body = method.Body;
            body.SimplifyMacros();
            ILProcessor il = body.GetILProcessor();
            Instruction first = body.Instructions[0];
            var prologue = new System.Collections.Generic.List<Instruction>();
            // Unlike Mirror's weaver, whose guard logs a warning when a server-only method is
            // called without an active server, this guard returns without any message.
            if (kind == "Mirror.ServerAttribute")
            {
                prologue.Add(il.Create(OpCodes.Ldtoken, method));
                prologue.Add(il.Create(OpCodes.Call, serverActive));
                prologue.Add(il.Create(OpCodes.Brtrue, first));
                if (method.ReturnType.MetadataType != MetadataType.Void) prologue.Add(il.Create(OpCodes.Ldnull));
            }
            else
            {
                prologue.Add(il.Create(OpCodes.Ldarg_0));
                prologue.Add(il.Create(OpCodes.Ldtoken, method));
                // Mirror's weaver generates serializing send code and a separate invoke method for
                // each call; this only packs the arguments into an object array, boxing value
                // types, and passes it to Intercept.
                prologue.Add(il.Create(OpCodes.Ldc_I4, method.Parameters.Count));
                prologue.Add(il.Create(OpCodes.Newarr, module.TypeSystem.Object));
                foreach (ParameterDefinition p in method.Parameters)
                {
                    prologue.Add(il.Create(OpCodes.Dup));
                    prologue.Add(il.Create(OpCodes.Ldc_I4, p.Index));
                    prologue.Add(il.Create(OpCodes.Ldarg, p));
                    if (p.ParameterType.IsValueType) prologue.Add(il.Create(OpCodes.Box, p.ParameterType));
                    prologue.Add(il.Create(OpCodes.Stelem_Ref));
                }
                prologue.Add(il.Create(OpCodes.Call, intercept));
                prologue.Add(il.Create(OpCodes.Brfalse, first));
            }
            prologue.Add(il.Create(OpCodes.Ret));
            foreach (Instruction i in prologue) il.InsertBefore(first, i);
            body.OptimizeMacros();
            woven++;
        }

        module.Types.Add(new TypeDefinition("", Marker, TypeAttributes.NotPublic | TypeAttributes.Abstract | TypeAttributes.Sealed, module.TypeSystem.Object));
        module.Write(new WriterParameters { WriteSymbols = true });
        Console.WriteLine($"Weaver: {woven} methods of {Path.GetFileName(path)} woven");
        return 0;
    }

    static MethodReference Method(TypeReference type, string name, TypeReference returns, params TypeReference[] parameters)
    {
        var method = new MethodReference(name, returns, type);
        foreach (TypeReference p in parameters) method.Parameters.Add(new ParameterDefinition(p));
        return method;
    }
}
