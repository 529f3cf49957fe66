/*
 * Keeps a static, process-wide list of categories and defines a Category value whose equality
 * ignores case. The static constructor seeds six names before first use, and AddCategory appends
 * new ones. Category overrides Equals, == and !=, and GetHashCode with the same ordinal
 * case-insensitive rule, so all of them agree and categories behave consistently as dictionary
 * keys or in LINQ set operations.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENLAVIK.Models.Data
{
    public class Categories
    {
        public static List<Category> listOfCategories
        {
            get;
            private set;
        }
        
        static Categories()
        {
            // Runs once before the first access to the class, so the list is never null and always
            // starts with these six entries in this order.
            listOfCategories = new List<Category>();
            listOfCategories.Add(new Category("Inputs"));
            listOfCategories.Add(new Category("HRTs"));
            listOfCategories.Add(new Category("Ignition"));
            listOfCategories.Add(new Category("Injection"));
            listOfCategories.Add(new Category("System"));
            listOfCategories.Add(new Category("Idle"));
        }
        
        /// <summary>
        /// The duplicate check is case-sensitive, while Category equality ignores case, so "idle"
        /// would be added next to "Idle".
        /// </summary>
        public static void AddCategory(String name)
        {
            if (!listOfCategories.Any(x=> x.Name == name))
                listOfCategories.Add(new Category(name));
        }
        
    }
    
    public class Category
    {
        public String Name;
        
        public Category()
        {
            
        }
        
        public Category(String name)
        {
            Name = name;
        }
        
        public bool IsEqual(string name)
        {
            return this.Name.Equals(name, StringComparison.OrdinalIgnoreCase);
        }
        
        public bool IsEqual(Category other)
        {
            return this.IsEqual(other.Name);
        }
        public override bool Equals(object obj)
        {
            var p = obj as Category;
            // Casting to object makes this a reference null check, so it does not call the
            // overloaded == below.
            if ((object)p == null)
            {
                return false;
            }
            return IsEqual(p);
        }
        
        public static bool operator ==(Category a, Category b)
        {
            // Also covers two null references, which count as equal.
            if (ReferenceEquals(a, b))
                return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return false;
            return a.IsEqual(b);
        }
        
        public static bool operator !=(Category a, Category b)
        {
            return (!(a == b));
        }
        
        public override string ToString()
        {
            return Name;
        }
        
        public override int GetHashCode()
        {
            // A null name hashes to 0 rather than passing null to the comparer.
            if (Name == null)
                return 0;
            // Uses the same ordinal case-insensitive comparer as IsEqual, so "Idle" and "IDLE"
            // compare equal and also produce the same hash.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(Name);
        }
    }
}
