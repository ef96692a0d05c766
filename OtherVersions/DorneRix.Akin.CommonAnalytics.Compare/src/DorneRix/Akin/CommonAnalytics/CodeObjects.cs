/*
 * Builds a plain-text listing of an object's public properties and public methods through
 * reflection, for inspecting the shape of an object.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;

namespace DorneRix.Akin.CommonAnalytics
{
    public static class CodeObjects
    {
        /// <summary>
        /// Properties come first, one per line as "Name" or "Type Name", then methods as "Name()"
        /// or "Name(param1, param2)", each line ending in CRLF; a null object throws when GetType
        /// is called.
        /// </summary>
        public static String PrintObjectPropertiesAndMethods(Object objectToAnalyze, Boolean getPropertyType = false, Boolean getMethodParams = false)
        {
            Type objType = objectToAnalyze.GetType();
            PropertyInfo[] properties = objType.GetProperties();
            StringBuilder resultItem = new StringBuilder(1000);
            MethodInfo[] methods;
            ParameterInfo[] methodParams;
            Boolean addComma;
            if ((properties != null) && (properties.Length > 0))
            {                                
                foreach (PropertyInfo prop in properties) 
                {
                    if(getPropertyType)
                    {
                        resultItem.Append(prop.PropertyType.ToString() + " ");
                    }
                    resultItem.Append(prop.Name + "\r\n");
                }
            }
            // GetMethods also returns inherited methods and property accessors, so a property X
            // typically appears again here as get_X and set_X.
            methods = objType.GetMethods();
            if ((methods != null) && (methods.Length > 0))
            {
                foreach (MethodInfo method in methods)
                {
                    resultItem.Append(method.Name + "(");                    
                    // Only parameter names are written, never their types; without the flag every
                    // method shows empty parentheses even when it takes arguments.
                    if (getMethodParams) 
                    {
                        methodParams = method.GetParameters();
                        // Reset per method so the first name gets no leading separator.
                        addComma = false;
                        if ((methodParams != null) && (methodParams.Length > 0))
                        {
                            foreach (ParameterInfo mpInfo in methodParams)
                            {
                                if (addComma)
                                {
                                    resultItem.Append(", ");
                                }                                
                                resultItem.Append(mpInfo.Name);
                                addComma = true;
                            }
                        }
                    }
                    resultItem.Append(")\r\n");
                }
            }

            return resultItem.ToString();
        }
    }
}
