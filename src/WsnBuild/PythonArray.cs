using System;

namespace WsnBuild
{
	public static partial class PythonArray
	{
		// Lets you index arrays like python
		public static T PyIndex<T>(T[] src, int index)
		{
			int i = index;
			
			// Negative indexing
			if(index < 0) {
				// Negative index counts from the end: -1 is the last element; values below -Length
				// still throw.
				i = src.Length + index;
			}
			
			return src[i];
		}
		
		public static Char PyIndex(String src, int index) {
			int i = index;
			
			// Negative indexing
			if(index < 0) {
				i = src.Length + index;
			}
			
			return src[i];
		}
		
		// Gives you a sub array like python
		public static T[] PySubset<T>(T[] src, int start, int end)
		{
			int elements;
			
			// Figure out how many elements we're going to create
			if((end >= 0) && (start >= 0)) {
				// Positive indexing for both end and start
				elements = end - start + 1;
			}
			else if((end >= 0) && (start < 0)) {
				// Positive indexing for end, negative indexing for start
				elements = end - start + 1;
			}
			else if((end < 0) && (start >= 0)) {
				// Negative indexing for end, positive indexing for start
				elements = src.Length + end - start + 1;
			}
			else {
				// Negative indexing for both end and start
				elements = end - start + 1;
			}
			

			T[] newRet = new T[elements];
			for(int i=0; i < elements; i++) {
				// The modulo wraps a negative start back into range, e.g. start -2 on length 5
				// reads indexes -2, -1, then 0 on the next step.
				newRet[i] = PyIndex(src, (start + i) % src.Length);
			}
			
			return newRet;
		}
		
		// Gives you a sub String like python
		public static String PySubset(String src, int start, int end)
		{
			int elements;
			
			// Figure out how many elements we're going to create
			if((end >= 0) && (start >= 0)) {
				// Positive indexing for both end and start
				elements = end - start + 1;
			}
			else if((end >= 0) && (start < 0)) {
				// Positive indexing for end, negative indexing for start
				elements = end - start + 1;
			}
			else if((end < 0) && (start >= 0)) {
				// Negative indexing for end, positive indexing for start
				elements = src.Length + end - start + 1;
			}
			else {
				// Negative indexing for both end and start
				elements = end - start + 1;
			}
			

			String newRet = String.Empty;
			for(int i=0; i < elements; i++) {
				newRet += PyIndex(src, (start + i) % src.Length);
			}
			
			return newRet;
		}

		// Prints the name of a test case, then each element of its subset
		private static void ExecuteTest<T>(String name, int start, int end, T[] src)
		{
			Console.WriteLine(name + ":");
			foreach(T element in PySubset(src, start, end)) {
				Console.WriteLine("    " + element);
			}
		}

		public static void TestPythonIndexing()
		{
			String[] arr = {"aaa", "bbb", "ccc", "ddd", "eee"};
			
			// Test indexing
			Console.WriteLine("Normal indexing in order:");
			for(int i=0; i<arr.Length; i++) {
				Console.WriteLine("    " + PyIndex(arr, i));
			}
			Console.WriteLine("Negative indexing in reverse order:");
			for(int i=0; i<arr.Length; i++) {
				Console.WriteLine("    " + PyIndex(arr, -i - 1));
			}
			
			ExecuteTest("Array Copy", 0, 4, arr); // Copy array
			ExecuteTest("Array subset", 0, 1, arr); // "aaa", "bbb"
			ExecuteTest("Array subset", 1, 3, arr); // "bbb", "ccc", "ddd"
			ExecuteTest("Array copy negative end", 0, -1, arr);
			ExecuteTest("Array Copy (negative start, negative end)", -2, -1, arr);
			ExecuteTest("Array Copy (negative start)", -2, 2, arr);
			ExecuteTest("1 element copy", 1, 1, arr);
		}
	}
}
