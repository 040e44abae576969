using System.Linq.Expressions;
using ObsaVex.Support.Reflection;

// A property read through () => ...
Console.WriteLine(ReflectedProperty.GetName(() => Environment.MachineName));
Console.WriteLine(ReflectedProperty.GetFullName(() => Environment.MachineName));

// An int property read through Expression<Func<object>>: the Convert branch
Expression<Func<object>> processorCount = () => Environment.ProcessorCount;
Console.WriteLine(ReflectedProperty.GetName(processorCount));
Console.WriteLine(ReflectedProperty.GetFullName(processorCount));

Console.WriteLine(typeof(ReflectedProperty).GetAssemblyDirectoryPath());
