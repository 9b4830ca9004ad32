/// <summary>
/// Maps generic type definitions to converter types and helper methods. The lookup uses the
/// definition's full name against two fixed tables built once in the static constructor: one for
/// one-argument generics and one for two-argument generics. Each try-method takes the first
/// matching entry and loads the result and helper types by name from the definition's own assembly.
/// It then picks a helper method with a name-and-parameter filter, closes both over the caller's
/// type arguments, and wraps the closed method in a ParamsHandler&lt;object&gt;. If any step finds
/// nothing, both out values are null and the result is false.
/// </summary>
internal static class ConverterRegistry
{
    /// <summary>
    /// Entries read by TryGetUnaryConverter, in list order; the first entry whose definition name
    /// matches wins.
    /// </summary>
    private static readonly System.Collections.Generic.IList<ConverterRegistry.ConverterEntry> unaryConverters;
    
    /// <summary>
    /// Entries read by TryGetBinaryConverter, using the same first-match rule as the unary table.
    /// </summary>
    private static readonly System.Collections.Generic.IList<ConverterRegistry.ConverterEntry> binaryConverters;
    
    /// <summary>
    /// Runs once before the first use of the class, so both tables are complete before any lookup
    /// can read them.
    /// </summary>
    static ConverterRegistry()
    {
        System.Collections.Generic.List<ConverterRegistry.ConverterEntry> list = new System.Collections.Generic.List<ConverterRegistry.ConverterEntry>();
        
        // Entries here come in pairs. This one maps a definition name to a different result name,
        // and the next uses that result name as both definition and result. Looking up either name
        // therefore yields the same result type and helper type.
        list.Add(
                 new ConverterRegistry.ConverterEntry(
                                                      StringResolver.ResolveString(-1973194833),
                                                      
                                                      StringResolver.ResolveString(-1973194917),
                                                      
                                                      StringResolver.ResolveString(-1973194986)
                                                     )
                );
        
        list.Add(
                 new ConverterRegistry.ConverterEntry(
                                                      StringResolver.ResolveString(-1973194917),
                                                      
                                                      StringResolver.ResolveString(-1973194917),
                                                      
                                                      StringResolver.ResolveString(-1973194986)
                                                     )
                );
        
        list.Add(
                 new ConverterRegistry.ConverterEntry(
                                                      StringResolver.ResolveString(-1973198649),
                                                      
                                                      StringResolver.ResolveString(-1973198608),
                                                      
                                                      StringResolver.ResolveString(-1973198676)
                                                     )
                );
        
        list.Add(
                 new ConverterRegistry.ConverterEntry(
                                                      StringResolver.ResolveString(-1973198608),
                                                      
                                                      StringResolver.ResolveString(-1973198608),
                                                      
                                                      StringResolver.ResolveString(-1973198676)
                                                     )
                );
        
        list.Add(
                 new ConverterRegistry.ConverterEntry(
                                                      StringResolver.ResolveString(-1973198758),
                                                      
                                                      StringResolver.ResolveString(-1973198825),
                                                      
                                                      StringResolver.ResolveString(-1973198397)
                                                     )
                );
        
        list.Add(
                 new ConverterRegistry.ConverterEntry(
                                                      StringResolver.ResolveString(-1973198825),
                                                      
                                                      StringResolver.ResolveString(-1973198825),
                                                      
                                                      StringResolver.ResolveString(-1973198397)
                                                     )
                );
        
        list.Add(
                 new ConverterRegistry.ConverterEntry(
                                                      StringResolver.ResolveString(-1973198351),
                                                      
                                                      StringResolver.ResolveString(-1973198420),
                                                      
                                                      StringResolver.ResolveString(-1973198492)
                                                     )
                );
        
        list.Add(
                 new ConverterRegistry.ConverterEntry(
                                                      StringResolver.ResolveString(-1973198420),
                                                      
                                                      StringResolver.ResolveString(-1973198420),
                                                      
                                                      StringResolver.ResolveString(-1973198492)
                                                     )
                );
        
        // This entry and the next have no partner: each passes the same string id as definition
        // and result. Because the result is loaded from the definition's own assembly by that full
        // name, the result type is the generic definition itself.
        list.Add(
                 new ConverterRegistry.ConverterEntry(
                                                      StringResolver.ResolveString(-1973198562),
                                                      
                                                      StringResolver.ResolveString(-1973198562),
                                                      
                                                      StringResolver.ResolveString(-1973198136)
                                                     )
                );
        
        list.Add(
                 new ConverterRegistry.ConverterEntry(
                                                      StringResolver.ResolveString(-1973198204),
                                                      
                                                      StringResolver.ResolveString(-1973198204),
                                                      
                                                      StringResolver.ResolveString(-1973198160)
                                                     )
                );
        
        ConverterRegistry.unaryConverters = list;
        
        // The two-argument table follows the same pattern: the first two entries share one result
        // name, and the third maps a name to itself.
        System.Collections.Generic.List<ConverterRegistry.ConverterEntry> binaryList = new System.Collections.Generic.List<ConverterRegistry.ConverterEntry>();
        
        binaryList.Add(
                       new ConverterRegistry.ConverterEntry(
                                                            StringResolver.ResolveString(-1973198226),
                                                            
                                                            StringResolver.ResolveString(-1973198300),
                                                            
                                                            StringResolver.ResolveString(-1973197849)
                                                           )
                      );
        
        binaryList.Add(
                       new ConverterRegistry.ConverterEntry(
                                                            StringResolver.ResolveString(-1973198300),
                                                            
                                                            StringResolver.ResolveString(-1973198300),
                                                            
                                                            StringResolver.ResolveString(-1973197849)
                                                           )
                      );
        
        binaryList.Add(
                       new ConverterRegistry.ConverterEntry(
                                                            StringResolver.ResolveString(-1973197928),
                                                            
                                                            StringResolver.ResolveString(-1973197928),
                                                            
                                                            StringResolver.ResolveString(-1973197999)
                                                           )
                      );
        
        ConverterRegistry.binaryConverters = binaryList;
    }
    
    
    /// <summary>
    /// Only argumentType closes the result; the type arguments of genericType are never read. For
    /// example, when the definition's FullName matches an entry and argumentType is int,
    /// converterType is the result type closed over int, and handler wraps the helper method closed
    /// over int. Both the result type and the chosen method must declare exactly one generic
    /// parameter, or MakeGenericType or MakeGenericMethod throws ArgumentException instead of
    /// returning false.
    /// </summary>
    internal static bool TryGetUnaryConverter(System.Type genericType, System.Type argumentType, out System.Type converterType, out ParamsHandler<object> handler)
    {
        // Guards the GetGenericTypeDefinition call, which throws for a type that is not generic; a
        // failed check goes straight to the false path.
        if (ReflectionExtensions.IsConstructedGeneric(genericType))
        {
            System.Type typeDefinition = genericType.GetGenericTypeDefinition();
            
            // FullName of an open definition carries the arity suffix (a backtick and the
            // parameter count), so entry names only match when written in that form.
            string typeFullName = typeDefinition.FullName;
            
            ConverterRegistry.ConverterEntry entry = System.Linq.Enumerable.FirstOrDefault(
                                                                                           ConverterRegistry.unaryConverters,
                                                                                           candidate => candidate.GetDefinitionName() == typeFullName
                                                                                          );
            
            if (entry != null)
            { 
                // Both names are resolved only in the assembly that defines the generic type.
                // Assembly.GetType returns null for a name it lacks there, and the check below
                // turns that into a false result.
                System.Type type = ReflectionExtensions.GetAssembly(
                                                                    typeDefinition
                                                                   )
             .GetType(
                      entry.GetResultTypeName()
                     );
                
                System.Type helperType = ReflectionExtensions.GetAssembly(
                                                                          typeDefinition
                                                                         )
             .GetType(
                      entry.GetHelperTypeName()
                     );
                
                if (type != null && helperType != null)
                {
                    // Takes the first public method that passes IsUnaryConverterMethod. GetMethods
                    // does not promise any order, so if several methods match, which one is chosen
                    // is not fixed.
                    System.Reflection.MethodInfo methodInfo = System.Linq.Enumerable.FirstOrDefault(
                                                                                                     helperType.GetMethods(),
                                                                                                     
                                                                                                     new System.Func<System.Reflection.MethodInfo, bool>(IsUnaryConverterMethod)
                                                                                                    );
                    
                    if (methodInfo != null)
                    {
                        converterType = type.MakeGenericType(
                                                             argumentType
                                                            );
                        
                        System.Reflection.MethodInfo method = methodInfo.MakeGenericMethod(
                                                                                           new System.Type[]
                                                                                           {
                                                                                               argumentType
                                                                                           }
                                                                                          );
                        
                        // A new platform adapter is created on every successful lookup and nothing
                        // is cached, so each call repeats all of the reflection work.
                        handler = ConverterFactory.CreatePlatformAdapter().CreateDelegateInvoker(
                               method
                              );
                        
                        return true;
                    }
                }
            }
        }
        
        // Every failed step ends here, so both out values are null whenever the method returns
        // false.
        converterType = null;
        
        handler = null;
        
        return false;
    }

    
    /// <summary>
    /// Follows the same flow as TryGetUnaryConverter, but closes the result type over both argument
    /// types in the order given and picks the helper method with IsEnumerableConverterMethod. Both
    /// the result type and that method must declare exactly two generic parameters, or the Make
    /// calls throw.
    /// </summary>
    internal static bool TryGetBinaryConverter(System.Type genericType, System.Type firstArgumentType, System.Type secondArgumentType, out System.Type converterType, out ParamsHandler<object> handler)
    {
        if (ReflectionExtensions.IsConstructedGeneric(genericType))
        {
            System.Type typeDefinition = genericType.GetGenericTypeDefinition();
            
            string typeFullName = typeDefinition.FullName;
            
            ConverterRegistry.ConverterEntry entry = System.Linq.Enumerable.FirstOrDefault(
                                                                                           ConverterRegistry.binaryConverters,
                                                                                           candidate => candidate.GetDefinitionName() == typeFullName
                                                                                          );
            
            if (entry != null)
            {
                System.Type type = ReflectionExtensions.GetAssembly(
                                                                    typeDefinition
                                                                   )
             .GetType(
                      entry.GetResultTypeName()
                     );
                
                System.Type helperType = ReflectionExtensions.GetAssembly(
                                                                          typeDefinition
                                                                         )
             .GetType(
                      entry.GetHelperTypeName()
                     );
                
                if (type != null && helperType != null)
                {
                    // Unlike the unary filter, this one requires the single parameter to be a
                    // constructed IEnumerable<>, so a same-named one-parameter overload of any
                    // other type is skipped.
                    System.Reflection.MethodInfo methodInfo = System.Linq.Enumerable.FirstOrDefault(
                                                                                                     helperType.GetMethods(),
                                                                                                     
                                                                                                     new System.Func<System.Reflection.MethodInfo, bool>(IsEnumerableConverterMethod)
                                                                                                    );
                    
                    if (methodInfo != null)
                    {
                        converterType = type.MakeGenericType(
                                                             firstArgumentType,
                                                             
                                                             secondArgumentType
                                                            );
                        
                        System.Reflection.MethodInfo method = methodInfo.MakeGenericMethod(
                                                                                           new System.Type[]
                                                                                           {
                                                                                               firstArgumentType,
                                                                                               
                                                                                               secondArgumentType
                                                                                           }
                                                                                          );
                        
                        handler = ConverterFactory.CreatePlatformAdapter().CreateDelegateInvoker(
                               method
                              );
                        
                        return true;
                    }
                }
            }
        }
        
        converterType = null;
        
        handler = null;
        
        return false;
    }
    
    
    /// <summary>
    /// Matches on the resolved method name and a parameter count of one; neither the parameter's
    /// type nor the method's generic arity is checked.
    /// </summary>
    private static bool IsUnaryConverterMethod(System.Reflection.MethodInfo method)
    {
        return method.Name == StringResolver.ResolveString(-1973194863) && method.GetParameters().Length == 1;
    }
    
    
    /// <summary>
    /// Accepts a method only when its name equals the same resolved name as the unary filter and
    /// its sole parameter is some IEnumerable&lt;T&gt;. A parameter typed
    /// IEnumerable&lt;KeyValuePair&lt;K,V&gt;&gt; passes. List&lt;T&gt; or an array fails, because
    /// only the exact IEnumerable&lt;&gt; definition is compared.
    /// </summary>
    private static bool IsEnumerableConverterMethod(System.Reflection.MethodInfo method)
    {
        System.Reflection.ParameterInfo[] parameters = method.GetParameters();
        
        if (method.Name == StringResolver.ResolveString(-1973194863))
        {
            // The generic check must come first, because GetGenericTypeDefinition throws for a
            // non-generic parameter type such as object.
            if (parameters.Length == 1 && ReflectionExtensions.IsConstructedGeneric(parameters[0].ParameterType))
            {
                return parameters[0].ParameterType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.IEnumerable<>);
            }
        }
        
        return false;
    }
    
    
    /// <summary>
    /// Holds three names: the full name of a generic definition to match, the name of the type
    /// closed over the caller's arguments, and the name of the type searched for the converter
    /// method.
    /// </summary>
    internal sealed class ConverterEntry
    {
        private string definitionName;

        private string resultTypeName;
        
        private string helperTypeName;

        
        /// <summary>
        /// Stores the names exactly as given without validation; a name that matches no type in the
        /// definition's assembly makes the lookup return false.
        /// </summary>
        public ConverterEntry(string definitionName, string resultTypeName, string helperTypeName)
        {
            SetDefinitionName(definitionName);
            
            SetResultTypeName(resultTypeName);
            
            SetHelperTypeName(helperTypeName);
        }
        
        
        public string GetDefinitionName()
        {
            return definitionName;
        }
        
        
        /// <summary>
        /// Entries are shared by every later lookup, so changing a name through a setter changes
        /// all later results for that definition.
        /// </summary>
        public void SetDefinitionName(string value)
        {
            definitionName = value;
        }
        
        
        public string GetResultTypeName()
        {
            return resultTypeName;
        }
        
        
        public void SetResultTypeName(string value)
        {
            resultTypeName = value;
        }

        
        public string GetHelperTypeName()
        {
            return helperTypeName;
        }
        
        public void SetHelperTypeName(string value)
        {
            helperTypeName = value;
        }
    }
}
