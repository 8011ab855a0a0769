using RENSAREN.VALMELOR.LookingGlass;

// Assembles a Jasmin file, writes the class, reads it back and keeps the read model as XML.
// Usage: dotnet run --project example -- example/Hello.j out
string source = args[0];
string outDir = args[1];

AssemblyResult<ClassModel> result = Assembler.AssembleClass(File.ReadAllText(source));
foreach (AssemblyMessage message in result.Messages)
{
    Console.WriteLine(message.Severity + " line " + message.Line + ": " + message.Message);
}
if (result.HasErrors)
{
    return 1;
}

Directory.CreateDirectory(outDir);
string classFile = Path.Combine(outDir, result.Model.ClassName + ".class");
ModelFileIO.Instance.SaveBinary(classFile, result.Model);

ClassModel loaded = ModelFileIO.Instance.LoadBinary(classFile);
ModelFileIO.Instance.SaveXML(Path.Combine(outDir, loaded.ClassName + ".xml"), loaded);

Console.WriteLine("Class " + loaded.ClassName + " written to " + classFile);
foreach (MethodModel method in loaded.Methods)
{
    Console.WriteLine("  method " + method.Name + method.Descriptor);
}
return 0;
