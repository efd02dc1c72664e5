/*
 * Base for property objects, with a PropertyType fixed at construction.
 */
using System;

namespace ContentStudio
{
    public class Property
    {
        public PropertyType Type { get; private set; }


        public Property(PropertyType type)
        {
            Type = type;
        }

    }

}
