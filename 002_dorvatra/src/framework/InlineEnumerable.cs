/*
 * Runs a caller-supplied delegate once for each of a short, fixed list of arguments written
 * directly in the call, so no array, range or list is built for the loop. The ForEach methods call
 * an Action on each input in argument order. The Any_NonShortCircuit methods call a bool-returning
 * Func on each input and join the results with the non-short-circuiting | operator, so every
 * predicate runs even after one has returned true. Each family offers zero to sixteen inputs and
 * zero to four extra state values; the states follow the inputs in the method call but come before
 * the input in the delegate call. The zero-input forms carry an Obsolete warning and never call
 * their delegate (the Any forms return false). The static class keeps no data between calls, and
 * each non-empty method is a flat run of delegate calls marked for aggressive inlining.
 */
using System.Runtime.CompilerServices;

using System;

namespace dorvatra.framework
{
    /// <summary>
    /// Класс обеспечивает те же возможности что и массив + Enumerable.Range + ToList + ForEach, но без всяких издержек
    /// </summary>
    public static class InlineEnumerable
    {
        /// <summary>
        /// Warning text given to the Obsolete attribute on every zero-input overload. The attribute
        /// sets no error flag, so a call to those overloads still compiles and only reports a
        /// warning at the call site.
        /// </summary>
        private const string UsingEmptySequenceIsMeaninglessMessage = "Использование пустого InlineEnumerable не имеет смысла";
        private const string StaticFunctionIsRequiredMessage = "InlineEnumerable работает только со статическими функциями";

        #region ForEach

        /// <summary>
        /// Zero-input form: with no inputs the action is never invoked, so even a null action
        /// raises no exception and nothing happens. The delegate type uses object for the input
        /// because there is no argument to infer TInput from, so a lambda x =&gt; ... passed here
        /// sees x typed as object. Each call draws the Obsolete warning.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Obsolete(UsingEmptySequenceIsMeaninglessMessage)]
        public static void ForEach(Action<object> action)
        {
            // ничего не делает
        }

        /// <summary>
        /// One-input form, amounting to a single direct call. TInput comes from the argument, so
        /// ForEach(5, x =&gt; ...) types x as int. A one-parameter lambda keeps the call out of
        /// every state-taking overload, because those delegates need two or more parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput>(TInput input,
                                           Action<TInput> action)
        {
            // Invoking a null action throws NullReferenceException here, as invoking any null
            // delegate does. A null input is not checked and reaches the action as null. A struct
            // input arrives as a copy, so assigning to the lambda parameter leaves the caller's
            // variable unchanged.
            action(input);
        }

        /// <summary>
        /// Two-input form: the action runs exactly twice, first on input and then on input2. Both
        /// arguments must fit one TInput. With a one-parameter lambda, ForEach(1, 2L, ...) infers
        /// long because int converts to long. ForEach(1, "a", ...) finds no common type and does
        /// not compile.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput>(TInput input,
                                           TInput input2,
                                           Action<TInput> action)
        {
            // Calls follow argument order with no reordering. With inputs "a" then "b" and an
            // action that appends to a captured StringBuilder, the builder holds "ab"; swapping
            // the two arguments gives "ba".
            action(input);
            // Reached only if the first call returned normally. An exception from action(input)
            // leaves the method before input2 is visited.
            action(input2);
        }

        /// <summary>
        /// Three-input form. Duplicates are not collapsed, so ForEach(7, 7, 7, action) invokes the
        /// action three times with 7, unlike a loop over a set. The method body creates no array or
        /// list, because each input stays a separate parameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput>(TInput input,
                                           TInput input2,
                                           TInput input3,
                                           Action<TInput> action)
        {
            // Trace with inputs 1, 2, 3 and an action that adds each to a captured total starting
            // at 0: the total reads 1, then 3, then 6 after the three calls.
            action(input);
            action(input2);
            // The third call sees every change the first two made to shared captured data, because
            // each delegate call completes before the next one starts.
            action(input3);
        }

        /// <summary>
        /// Four-input form, one call per input in argument order. An exception from any call
        /// propagates out unchanged and skips the remaining inputs, so callers who need all four
        /// processed must handle failures inside the action.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput>(TInput input,
                                           TInput input2,
                                           TInput input3,
                                           TInput input4,
                                           Action<TInput> action)
        {
            // Trace with "w", "x", "y", "z" and an action that writes each on its own line: the
            // lines appear as w, x, y, z. A null string among them is passed to the action as
            // null, since nothing here filters the inputs.
            action(input);
            action(input2);
            action(input3);
            // Visited only after the three earlier calls have returned; it is the last action of
            // this form.
            action(input4);
        }

        /// <summary>
        /// Five-input form. AggressiveInlining only asks the JIT to inline the method; it is a
        /// hint, and the order and number of action calls are the same whether or not inlining
        /// happens.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput>(TInput input,
                                           TInput input2,
                                           TInput input3,
                                           TInput input4,
                                           TInput input5,
                                           Action<TInput> action)
        {
            // Trace with inputs 2, 4, 6, 8, 10 and an action that multiplies a captured product
            // starting at 1: the product goes 2, 8, 48, 384, 3840.
            action(input);
            action(input2);
            action(input3);
            action(input4);
            // If the action threw on input3, this call and the one on input4 never run, while the
            // effects of the first two calls stay in place; nothing is rolled back.
            action(input5);
        }

        /// <summary>
        /// Six-input form. Reference-type inputs are passed as references, so an action that
        /// changes an object's fields changes the caller's objects. Struct inputs are passed as
        /// copies, and field changes made to them are lost when each call returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput>(TInput input,
                                           TInput input2,
                                           TInput input3,
                                           TInput input4,
                                           TInput input5,
                                           TInput input6,
                                           Action<TInput> action)
        {
            // Trace with inputs 1 through 6 and an action that increments a captured counter for
            // even values: the counter rises on 2, 4 and 6 and ends at 3.
            action(input);
            action(input2);
            action(input3);
            action(input4);
            action(input5);
            action(input6);
        }

        /// <summary>
        /// Seven-input form. With a null action the very first invocation throws
        /// NullReferenceException, so no input is processed at all. With a valid action all seven
        /// are visited in argument order.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput>(TInput input,
                                           TInput input2,
                                           TInput input3,
                                           TInput input4,
                                           TInput input5,
                                           TInput input6,
                                           TInput input7,
                                           Action<TInput> action)
        {
            // Trace with chars 'a' to 'g' and an action that appends each to a captured
            // StringBuilder: the builder ends with abcdefg, seven appends, one per argument.
            action(input);
            action(input2);
            action(input3);
            action(input4);
            action(input5);
            action(input6);
            // Seventh and final call; the method returns as soon as it does, with no result for
            // the caller.
            action(input7);
        }

        /// <summary>
        /// Eight-input form. When the arguments have different concrete types, inference picks
        /// TInput only if one of them is a type all the others convert to. An explicit type
        /// argument, as in ForEach&lt;object&gt;(...), accepts unrelated values, boxing any value
        /// types.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput>(TInput input,
                                           TInput input2,
                                           TInput input3,
                                           TInput input4,
                                           TInput input5,
                                           TInput input6,
                                           TInput input7,
                                           TInput input8,
                                           Action<TInput> action)
        {
            // Trace with inputs 1 through 8 summed into a captured total: 1, 3, 6, 10, 15, 21, 28,
            // 36, so the total ends at 36 after exactly eight calls.
            action(input);
            action(input2);
            action(input3);
            action(input4);
            action(input5);
            action(input6);
            action(input7);
            action(input8);
        }

        /// <summary>
        /// Nine-input form. As with any method call, the caller evaluates all nine argument
        /// expressions before the method runs, so side effects in those expressions happen before
        /// the first action call, not between the calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput>(TInput input,
                                           TInput input2,
                                           TInput input3,
                                           TInput input4,
                                           TInput input5,
                                           TInput input6,
                                           TInput input7,
                                           TInput input8,
                                           TInput input9,
                                           Action<TInput> action)
        {
            // Trace with inputs 5, 2, 8, 1, 9, 3, 7, 4, 6 and an action that keeps a captured
            // maximum starting at int.MinValue: after each call it reads 5, 5, 8, 8, 9, 9, 9, 9,
            // 9.
            action(input);
            action(input2);
            action(input3);
            action(input4);
            action(input5);
            action(input6);
            action(input7);
            action(input8);
            action(input9);
        }

        /// <summary>
        /// Ten-input form. The action receives each input alone, with no index. An action that
        /// needs positions must keep its own captured counter, which then counts 0 to 9 in argument
        /// order.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput>(TInput input,
                                           TInput input2,
                                           TInput input3,
                                           TInput input4,
                                           TInput input5,
                                           TInput input6,
                                           TInput input7,
                                           TInput input8,
                                           TInput input9,
                                           TInput input10,
                                           Action<TInput> action)
        {
            // Trace with inputs 1 through 10 added to a captured List<int>: the list ends with ten
            // items in the order 1 to 10, and their sum is 55.
            action(input);
            action(input2);
            action(input3);
            action(input4);
            action(input5);
            action(input6);
            action(input7);
            action(input8);
            action(input9);
            action(input10);
        }

        /// <summary>
        /// Eleven-input form. Nothing here blocks re-entrance: an action may itself call ForEach,
        /// and the outer sequence resumes with the next input once the inner call returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput>(TInput input,
                                           TInput input2,
                                           TInput input3,
                                           TInput input4,
                                           TInput input5,
                                           TInput input6,
                                           TInput input7,
                                           TInput input8,
                                           TInput input9,
                                           TInput input10,
                                           TInput input11,
                                           Action<TInput> action)
        {
            // Trace with strings of lengths 1 to 11 and an action that adds each Length to a
            // captured total: the total ends at 66, the sum 1 + 2 + ... + 11.
            action(input);
            action(input2);
            action(input3);
            action(input4);
            action(input5);
            action(input6);
            action(input7);
            action(input8);
            action(input9);
            action(input10);
            action(input11);
        }

        /// <summary>
        /// Twelve-input form. Like every ForEach form it returns nothing, so any result must be
        /// gathered by the action, either into captured variables or, without capture, through a
        /// state-taking overload.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput>(TInput input,
                                           TInput input2,
                                           TInput input3,
                                           TInput input4,
                                           TInput input5,
                                           TInput input6,
                                           TInput input7,
                                           TInput input8,
                                           TInput input9,
                                           TInput input10,
                                           TInput input11,
                                           TInput input12,
                                           Action<TInput> action)
        {
            // Trace with month numbers 1 through 12 and an action that counts values greater than
            // 6: the count stays 0 through input6, then rises by one per call to end at 6 after
            // input12.
            action(input);
            action(input2);
            action(input3);
            action(input4);
            action(input5);
            action(input6);
            action(input7);
            action(input8);
            action(input9);
            action(input10);
            action(input11);
            action(input12);
        }

        /// <summary>
        /// Thirteen-input form. The same delegate runs for all inputs, so a stateful action, such
        /// as one that toggles a captured bool, sees thirteen toggles and ends with the opposite of
        /// its starting value.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput>(TInput input,
                                           TInput input2,
                                           TInput input3,
                                           TInput input4,
                                           TInput input5,
                                           TInput input6,
                                           TInput input7,
                                           TInput input8,
                                           TInput input9,
                                           TInput input10,
                                           TInput input11,
                                           TInput input12,
                                           TInput input13,
                                           Action<TInput> action)
        {
            // Trace with inputs 0 through 12 and an action that adds each squared value to a
            // captured total: the total ends at 650, the sum of the squares from 0 to 12.
            action(input);
            action(input2);
            action(input3);
            action(input4);
            action(input5);
            action(input6);
            action(input7);
            action(input8);
            action(input9);
            action(input10);
            action(input11);
            action(input12);
            action(input13);
        }

        /// <summary>
        /// Fourteen-input form. An async lambda passed as the Action becomes async void, so each
        /// call returns at its first incomplete await and this method moves on without waiting for
        /// that work to finish.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput>(TInput input,
                                           TInput input2,
                                           TInput input3,
                                           TInput input4,
                                           TInput input5,
                                           TInput input6,
                                           TInput input7,
                                           TInput input8,
                                           TInput input9,
                                           TInput input10,
                                           TInput input11,
                                           TInput input12,
                                           TInput input13,
                                           TInput input14,
                                           Action<TInput> action)
        {
            // Trace with inputs 1 through 14 and an action that appends each to a captured
            // comma-joined string: the string ends as 1,2,...,14, with the order set by the
            // arguments.
            action(input);
            action(input2);
            action(input3);
            action(input4);
            action(input5);
            action(input6);
            action(input7);
            action(input8);
            action(input9);
            action(input10);
            action(input11);
            action(input12);
            action(input13);
            action(input14);
        }

        /// <summary>
        /// Fifteen-input form. All fifteen arguments share TInput, and a bare null literal carries
        /// no type, so at least one argument must have a type or TInput must be given explicitly.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput>(TInput input,
                                           TInput input2,
                                           TInput input3,
                                           TInput input4,
                                           TInput input5,
                                           TInput input6,
                                           TInput input7,
                                           TInput input8,
                                           TInput input9,
                                           TInput input10,
                                           TInput input11,
                                           TInput input12,
                                           TInput input13,
                                           TInput input14,
                                           TInput input15,
                                           Action<TInput> action)
        {
            // Trace with inputs 10, 20, ..., 150 and an action that adds each to a captured total:
            // the total ends at 1200, fifteen calls averaging 80.
            action(input);
            action(input2);
            action(input3);
            action(input4);
            action(input5);
            action(input6);
            action(input7);
            action(input8);
            action(input9);
            action(input10);
            action(input11);
            action(input12);
            action(input13);
            action(input14);
            action(input15);
        }

        /// <summary>
        /// Sixteen-input form, the largest of this shape. No overload accepts seventeen inputs with
        /// a one-parameter action, so such a call does not compile.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput>(TInput input,
                                           TInput input2,
                                           TInput input3,
                                           TInput input4,
                                           TInput input5,
                                           TInput input6,
                                           TInput input7,
                                           TInput input8,
                                           TInput input9,
                                           TInput input10,
                                           TInput input11,
                                           TInput input12,
                                           TInput input13,
                                           TInput input14,
                                           TInput input15,
                                           TInput input16,
                                           Action<TInput> action)
        {
            // Trace with inputs 1 through 16 and an action that doubles a captured value starting
            // at 1 on every call: the value ends at 65536, after sixteen doublings.
            action(input);
            action(input2);
            action(input3);
            action(input4);
            action(input5);
            action(input6);
            action(input7);
            action(input8);
            action(input9);
            action(input10);
            action(input11);
            action(input12);
            action(input13);
            action(input14);
            action(input15);
            // Sixteenth and last call. An exception thrown here still leaves all fifteen earlier
            // effects in place.
            action(input16);
        }

        /// <summary>
        /// Zero-input form with one state. A call such as ForEach(s, (a, b) =&gt; ...) lands here
        /// and treats s as state rather than input, because the two-parameter lambda rules out the
        /// single-input form. Neither the state nor the action is used, and the Obsolete warning
        /// flags the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Obsolete(UsingEmptySequenceIsMeaninglessMessage)]
        public static void ForEach<TState>(TState state,
                                           Action<TState, object> action)
        {
            // ничего не делает
        }

        /// <summary>
        /// One input with one state, forwarded as action(state, input). The argument order flips:
        /// the state follows the input in the method call but comes first in the delegate, so in
        /// ForEach(x, s, (st, v) =&gt; ...) st receives s and v receives x.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState>(TInput input,
                                                   TState state,
                                                   Action<TState, TInput> action)
        {
            // A struct state such as an int reaches the action as a copy, so incrementing it
            // inside the action does not change the caller's variable. Results must go into a
            // reference-type state such as a List or an array.
            action(state, input);
        }

        /// <summary>
        /// Two inputs with one state. The lambda's parameter count decides the split: ForEach(a, b,
        /// (s, x) =&gt; ...) is one input a with state b, while ForEach(a, b, c, (s, x) =&gt; ...)
        /// is inputs a and b with state c.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState>(TInput input,
                                                   TInput input2,
                                                   TState state,
                                                   Action<TState, TInput> action)
        {
            // Trace with state 10, inputs 1 and 2, and an action that prints s + x: the output is
            // 11 then 12. The second call still sees 10, because the method passes the same
            // parameter both times.
            action(state, input);
            action(state, input2);
        }

        /// <summary>
        /// Three inputs with one state, the same state value going to every call. Passing context
        /// as state lets the action read it without capturing a local, so the lambda can be
        /// declared static where the language version supports static lambdas.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState>(TInput input,
                                                   TInput input2,
                                                   TInput input3,
                                                   TState state,
                                                   Action<TState, TInput> action)
        {
            // Trace with a List<string> state, inputs "x", "y", "z", and an action that adds each
            // to the list: the list ends with x, y, z, since every call gets the same list
            // reference.
            action(state, input);
            action(state, input2);
            action(state, input3);
        }

        /// <summary>
        /// Four inputs with one state. Every input is paired with the same state and there is no
        /// per-input state, so an action that needs a running value must keep it inside a
        /// reference-type state.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState>(TInput input,
                                                   TInput input2,
                                                   TInput input3,
                                                   TInput input4,
                                                   TState state,
                                                   Action<TState, TInput> action)
        {
            // Trace with state int[] { 0 }, inputs 3, 1, 4, 2, and an action that adds x into
            // element 0: the element reads 3, 4, 8, 10, and the caller sees 10 afterwards because
            // arrays are references.
            action(state, input);
            action(state, input2);
            action(state, input3);
            action(state, input4);
        }

        /// <summary>
        /// Five inputs with one state. This method accepts null for the state and forwards it to
        /// each call; any null handling belongs to the action.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState>(TInput input,
                                                   TInput input2,
                                                   TInput input3,
                                                   TInput input4,
                                                   TInput input5,
                                                   TState state,
                                                   Action<TState, TInput> action)
        {
            // Trace with a threshold state of 50, inputs 10, 60, 30, 80, 50, and an action that
            // prints inputs above the threshold: it prints 60 and 80, and 50 is left out because
            // it is not strictly above.
            action(state, input);
            action(state, input2);
            action(state, input3);
            action(state, input4);
            action(state, input5);
        }

        /// <summary>
        /// Six inputs with one state. Inputs are visited in argument order, and the state stays
        /// first in every delegate call, the same layout as in the other one-state forms.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState>(TInput input,
                                                   TInput input2,
                                                   TInput input3,
                                                   TInput input4,
                                                   TInput input5,
                                                   TInput input6,
                                                   TState state,
                                                   Action<TState, TInput> action)
        {
            // Trace with a StringBuilder state, inputs 'a' to 'f', and an action that appends
            // each: the builder holds abcdef, one append per call in argument order.
            action(state, input);
            action(state, input2);
            action(state, input3);
            action(state, input4);
            action(state, input5);
            action(state, input6);
        }
        
        /// <summary>
        /// Seven inputs with one state. If the action throws, the exception propagates and the
        /// remaining inputs are skipped, while changes already made through the state remain.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState>(TInput input,
                                                   TInput input2,
                                                   TInput input3,
                                                   TInput input4,
                                                   TInput input5,
                                                   TInput input6,
                                                   TInput input7,
                                                   TState state,
                                                   Action<TState, TInput> action)
        {
            // Trace with a HashSet<int> state, inputs 1, 2, 2, 3, 3, 3, 4, and an action that adds
            // each: the action runs seven times but the set ends with four members, so
            // deduplication comes from the set, not from this method.
            action(state, input);
            action(state, input2);
            action(state, input3);
            action(state, input4);
            action(state, input5);
            action(state, input6);
            action(state, input7);
        }
        
        /// <summary>
        /// Eight inputs with one state. TInput and TState are inferred independently, so the state
        /// may have a completely different type from the inputs, for example a TextWriter with int
        /// inputs.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState>(TInput input,
                                                   TInput input2,
                                                   TInput input3,
                                                   TInput input4,
                                                   TInput input5,
                                                   TInput input6,
                                                   TInput input7,
                                                   TInput input8,
                                                   TState state,
                                                   Action<TState, TInput> action)
        {
            // Trace with a Dictionary<char,int> state, inputs a, b, a, c, b, a, d, a, and an
            // action that counts occurrences: the dictionary ends with a=4, b=2, c=1, d=1 after
            // eight calls.
            action(state, input);
            action(state, input2);
            action(state, input3);
            action(state, input4);
            action(state, input5);
            action(state, input6);
            action(state, input7);
            action(state, input8);
        }
        
        /// <summary>
        /// Nine inputs with one state. When TState and TInput are the same type, only the lambda's
        /// parameter count tells the state from the inputs: the last value before a two-parameter
        /// lambda is the state.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState>(TInput input,
                                                   TInput input2,
                                                   TInput input3,
                                                   TInput input4,
                                                   TInput input5,
                                                   TInput input6,
                                                   TInput input7,
                                                   TInput input8,
                                                   TInput input9,
                                                   TState state,
                                                   Action<TState, TInput> action)
        {
            // Trace with state long[] { 1 }, inputs 1 through 9, and an action that multiplies
            // element 0 by x: it runs 1, 2, 6, 24, 120, 720, 5040, 40320 and ends at 362880.
            action(state, input);
            action(state, input2);
            action(state, input3);
            action(state, input4);
            action(state, input5);
            action(state, input6);
            action(state, input7);
            action(state, input8);
            action(state, input9);
        }
        
        /// <summary>
        /// Ten inputs with one state. The method returns no value, so a count or total must be
        /// stored in the state or in captured data.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState>(TInput input,
                                                   TInput input2,
                                                   TInput input3,
                                                   TInput input4,
                                                   TInput input5,
                                                   TInput input6,
                                                   TInput input7,
                                                   TInput input8,
                                                   TInput input9,
                                                   TInput input10,
                                                   TState state,
                                                   Action<TState, TInput> action)
        {
            // Trace with state int[] { 0 }, inputs 1 to 10, and an action that counts odd values:
            // the count ends at 5, from 1, 3, 5, 7 and 9.
            action(state, input);
            action(state, input2);
            action(state, input3);
            action(state, input4);
            action(state, input5);
            action(state, input6);
            action(state, input7);
            action(state, input8);
            action(state, input9);
            action(state, input10);
        }
        
        /// <summary>
        /// Eleven inputs with one state. Struct inputs arrive as copies in each call, while a
        /// reference-type state is one shared object that all eleven calls write to.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState>(TInput input,
                                                   TInput input2,
                                                   TInput input3,
                                                   TInput input4,
                                                   TInput input5,
                                                   TInput input6,
                                                   TInput input7,
                                                   TInput input8,
                                                   TInput input9,
                                                   TInput input10,
                                                   TInput input11,
                                                   TState state,
                                                   Action<TState, TInput> action)
        {
            // Trace with a List<int> state, inputs 11 down to 1, and an action that inserts each
            // at index 0: the list ends ordered 1 to 11; the reversal comes from the action, not
            // from this method.
            action(state, input);
            action(state, input2);
            action(state, input3);
            action(state, input4);
            action(state, input5);
            action(state, input6);
            action(state, input7);
            action(state, input8);
            action(state, input9);
            action(state, input10);
            action(state, input11);
        }
        
        /// <summary>
        /// Twelve inputs with one state. An action that replaces its state parameter, as in s = new
        /// List&lt;int&gt;(), changes only its own parameter; later calls still receive the
        /// original state.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState>(TInput input,
                                                   TInput input2,
                                                   TInput input3,
                                                   TInput input4,
                                                   TInput input5,
                                                   TInput input6,
                                                   TInput input7,
                                                   TInput input8,
                                                   TInput input9,
                                                   TInput input10,
                                                   TInput input11,
                                                   TInput input12,
                                                   TState state,
                                                   Action<TState, TInput> action)
        {
            // Trace with a StringBuilder state, inputs 1 to 12, and an action that appends x and a
            // space: the builder ends with twelve numbers each followed by a space, a trailing
            // space included.
            action(state, input);
            action(state, input2);
            action(state, input3);
            action(state, input4);
            action(state, input5);
            action(state, input6);
            action(state, input7);
            action(state, input8);
            action(state, input9);
            action(state, input10);
            action(state, input11);
            action(state, input12);
        }
        
        /// <summary>
        /// Thirteen inputs with one state. The caller evaluates the state argument once and the
        /// same value feeds all thirteen calls, so new List&lt;int&gt;() used as the state creates
        /// one list, not thirteen.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState>(TInput input,
                                                   TInput input2,
                                                   TInput input3,
                                                   TInput input4,
                                                   TInput input5,
                                                   TInput input6,
                                                   TInput input7,
                                                   TInput input8,
                                                   TInput input9,
                                                   TInput input10,
                                                   TInput input11,
                                                   TInput input12,
                                                   TInput input13,
                                                   TState state,
                                                   Action<TState, TInput> action)
        {
            // Trace with state int[] { int.MaxValue }, inputs 13 down to 1, and an action that
            // keeps the smaller of element 0 and x: the element ends at 1.
            action(state, input);
            action(state, input2);
            action(state, input3);
            action(state, input4);
            action(state, input5);
            action(state, input6);
            action(state, input7);
            action(state, input8);
            action(state, input9);
            action(state, input10);
            action(state, input11);
            action(state, input12);
            action(state, input13);
        }
        
        /// <summary>
        /// Fourteen inputs with one state. With an async lambda converted to Action&lt;TState,
        /// TInput&gt;, each call returns at its first incomplete await, so the pending work of the
        /// fourteen calls may overlap.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState>(TInput input,
                                                   TInput input2,
                                                   TInput input3,
                                                   TInput input4,
                                                   TInput input5,
                                                   TInput input6,
                                                   TInput input7,
                                                   TInput input8,
                                                   TInput input9,
                                                   TInput input10,
                                                   TInput input11,
                                                   TInput input12,
                                                   TInput input13,
                                                   TInput input14,
                                                   TState state,
                                                   Action<TState, TInput> action)
        {
            // Trace with a Stack<int> state, inputs 1 to 14, and an action that pushes each: the
            // stack ends with 14 on top, so popping yields the inputs in reverse order.
            action(state, input);
            action(state, input2);
            action(state, input3);
            action(state, input4);
            action(state, input5);
            action(state, input6);
            action(state, input7);
            action(state, input8);
            action(state, input9);
            action(state, input10);
            action(state, input11);
            action(state, input12);
            action(state, input13);
            action(state, input14);
        }
        
        /// <summary>
        /// Fifteen inputs with one state. The method checks none of its arguments; any validation
        /// of inputs or state happens inside the action.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState>(TInput input,
                                                   TInput input2,
                                                   TInput input3,
                                                   TInput input4,
                                                   TInput input5,
                                                   TInput input6,
                                                   TInput input7,
                                                   TInput input8,
                                                   TInput input9,
                                                   TInput input10,
                                                   TInput input11,
                                                   TInput input12,
                                                   TInput input13,
                                                   TInput input14,
                                                   TInput input15,
                                                   TState state,
                                                   Action<TState, TInput> action)
        {
            // Trace with a List<int> state, inputs 0 to 14, and an action that adds x * x when x
            // is even: the list ends 0, 4, 16, 36, 64, 100, 144, 196, eight items.
            action(state, input);
            action(state, input2);
            action(state, input3);
            action(state, input4);
            action(state, input5);
            action(state, input6);
            action(state, input7);
            action(state, input8);
            action(state, input9);
            action(state, input10);
            action(state, input11);
            action(state, input12);
            action(state, input13);
            action(state, input14);
            action(state, input15);
        }
        
        /// <summary>
        /// Sixteen inputs with one state, the widest form in this family. Seventeen inputs with a
        /// two-parameter lambda match no overload, since the two-state forms need a three-parameter
        /// delegate.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState>(TInput input,
                                                   TInput input2,
                                                   TInput input3,
                                                   TInput input4,
                                                   TInput input5,
                                                   TInput input6,
                                                   TInput input7,
                                                   TInput input8,
                                                   TInput input9,
                                                   TInput input10,
                                                   TInput input11,
                                                   TInput input12,
                                                   TInput input13,
                                                   TInput input14,
                                                   TInput input15,
                                                   TInput input16,
                                                   TState state,
                                                   Action<TState, TInput> action)
        {
            // Trace with a Queue<string> state, inputs "1" to "16", and an action that enqueues
            // each: dequeuing later yields "1" first, the order of the arguments.
            action(state, input);
            action(state, input2);
            action(state, input3);
            action(state, input4);
            action(state, input5);
            action(state, input6);
            action(state, input7);
            action(state, input8);
            action(state, input9);
            action(state, input10);
            action(state, input11);
            action(state, input12);
            action(state, input13);
            action(state, input14);
            action(state, input15);
            action(state, input16);
        }

        /// <summary>
        /// Zero-input form with two states. A call such as ForEach(a, b, (s, t, o) =&gt; ...)
        /// resolves here, because a three-parameter lambda after two values leaves no input.
        /// Neither a, b nor the action is used, and the call draws the Obsolete warning.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Obsolete(UsingEmptySequenceIsMeaninglessMessage)]
        public static void ForEach<TState, TState2>(TState state,
                                                    TState2 state2,
                                                    Action<TState, TState2, object> action)
        {
            // ничего не делает
        }

        /// <summary>
        /// One input with two states, forwarded as action(state, state2, input). The delegate takes
        /// the states first, in the same order as in the method call, and the input last.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2>(TInput input,
                                                            TState state,
                                                            TState2 state2,
                                                            Action<TState, TState2, TInput> action)
        {
            // Trace with a StringBuilder state, separator "," as state2, input 7, and an action
            // that appends x and then the separator: the builder gets "7,".
            action(state, state2, input);
        }

        /// <summary>
        /// Two inputs with two states. With a three-parameter lambda the last two values before it
        /// are the states, so ForEach(a, b, c, d, (s, t, x) =&gt; ...) takes a and b as inputs and
        /// c and d as states.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2>(TInput input,
                                                            TInput input2,
                                                            TState state,
                                                            TState2 state2,
                                                            Action<TState, TState2, TInput> action)
        {
            // Trace with a StringBuilder state, "," as state2, inputs 1 and 2: the builder becomes
            // "1," and then "1,2,", leaving a trailing separator after the last input.
            action(state, state2, input);
            action(state, state2, input2);
        }

        /// <summary>
        /// Three inputs with two states. Each state is passed unchanged to every call; a struct
        /// state2 such as an int offset is copied per call, so the action cannot change it for
        /// later inputs.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2>(TInput input,
                                                            TInput input2,
                                                            TInput input3,
                                                            TState state,
                                                            TState2 state2,
                                                            Action<TState, TState2, TInput> action)
        {
            // Trace with a List<int> state, offset 100 as state2, inputs 1, 2, 3, and an action
            // that adds x + offset: the list ends 101, 102, 103.
            action(state, state2, input);
            action(state, state2, input2);
            action(state, state2, input3);
        }

        /// <summary>
        /// Four inputs with two states. Either state may be null as far as this method goes; both
        /// are forwarded unchanged, and only the action decides whether null is acceptable.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2>(TInput input,
                                                            TInput input2,
                                                            TInput input3,
                                                            TInput input4,
                                                            TState state,
                                                            TState2 state2,
                                                            Action<TState, TState2, TInput> action)
        {
            // Trace with a List<int> state, lower bound 5 as state2, inputs 3, 7, 5, 9, and an
            // action that adds x when x >= bound: the list ends 7, 5, 9, keeping argument order.
            action(state, state2, input);
            action(state, state2, input2);
            action(state, state2, input3);
            action(state, state2, input4);
        }

        /// <summary>
        /// Five inputs with two states. The three generic types are inferred separately, so inputs,
        /// state and state2 may all differ, such as int inputs with a TextWriter state and a string
        /// state2.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2>(TInput input,
                                                            TInput input2,
                                                            TInput input3,
                                                            TInput input4,
                                                            TInput input5,
                                                            TState state,
                                                            TState2 state2,
                                                            Action<TState, TState2, TInput> action)
        {
            // Trace with a Dictionary<string,int> state, prefix "k" as state2, inputs 1 to 5, and
            // an action that maps prefix + x to x: keys k1 to k5 are added in order.
            action(state, state2, input);
            action(state, state2, input2);
            action(state, state2, input3);
            action(state, state2, input4);
            action(state, state2, input5);
        }

        /// <summary>
        /// Six inputs with two states. Calls run strictly in argument order, so an action that
        /// fills a list state and reads its Count before each add sees positions 0 to 5.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2>(TInput input,
                                                            TInput input2,
                                                            TInput input3,
                                                            TInput input4,
                                                            TInput input5,
                                                            TInput input6,
                                                            TState state,
                                                            TState2 state2,
                                                            Action<TState, TState2, TInput> action)
        {
            // Trace with state int[] { 0 }, multiplier 3 as state2, inputs 1 to 6, and an action
            // that adds x * 3 into element 0: the element ends at 63, three times 21.
            action(state, state2, input);
            action(state, state2, input2);
            action(state, state2, input3);
            action(state, state2, input4);
            action(state, state2, input5);
            action(state, state2, input6);
        }
        
        /// <summary>
        /// Seven inputs with two states. An exception from the action ends the method at once;
        /// states already changed keep their changes, because nothing is undone.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2>(TInput input,
                                                            TInput input2,
                                                            TInput input3,
                                                            TInput input4,
                                                            TInput input5,
                                                            TInput input6,
                                                            TInput input7,
                                                            TState state,
                                                            TState2 state2,
                                                            Action<TState, TState2, TInput> action)
        {
            // Trace with a List<string> state, suffix "!" as state2, inputs "a" to "g", and an
            // action that adds x + suffix: the list ends a! through g!, seven entries.
            action(state, state2, input);
            action(state, state2, input2);
            action(state, state2, input3);
            action(state, state2, input4);
            action(state, state2, input5);
            action(state, state2, input6);
            action(state, state2, input7);
        }
        
        /// <summary>
        /// Eight inputs with two states. Anything the action needs besides the input must come
        /// through the two states or from captured data; this form passes no index or count.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2>(TInput input,
                                                            TInput input2,
                                                            TInput input3,
                                                            TInput input4,
                                                            TInput input5,
                                                            TInput input6,
                                                            TInput input7,
                                                            TInput input8,
                                                            TState state,
                                                            TState2 state2,
                                                            Action<TState, TState2, TInput> action)
        {
            // Trace with an int[] of length 2 as state, modulus 2 as state2, inputs 1 to 8, and an
            // action that increments counts[x % m]: both slots end at 4.
            action(state, state2, input);
            action(state, state2, input2);
            action(state, state2, input3);
            action(state, state2, input4);
            action(state, state2, input5);
            action(state, state2, input6);
            action(state, state2, input7);
            action(state, state2, input8);
        }
        
        /// <summary>
        /// Nine inputs with two states. When both states have the same type as the inputs, only the
        /// lambda's three parameters mark the last two values as states rather than inputs.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2>(TInput input,
                                                      TInput input2,
                                                      TInput input3,
                                                      TInput input4,
                                                      TInput input5,
                                                      TInput input6,
                                                      TInput input7,
                                                      TInput input8,
                                                      TInput input9,
                                                      TState state,
                                                      TState2 state2,
                                                      Action<TState, TState2, TInput> action)
        {
            // Trace with a List<int> state, cap 5 as state2, inputs 1 to 9, and an action that
            // adds Math.Min(x, cap): the list ends 1, 2, 3, 4, 5, 5, 5, 5, 5.
            action(state, state2, input);
            action(state, state2, input2);
            action(state, state2, input3);
            action(state, state2, input4);
            action(state, state2, input5);
            action(state, state2, input6);
            action(state, state2, input7);
            action(state, state2, input8);
            action(state, state2, input9);
        }
        
        /// <summary>
        /// Ten inputs with two states. The caller evaluates both state arguments once, so a state
        /// built by an expression is shared by all ten calls rather than rebuilt per input.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2>(TInput input,
                                                      TInput input2,
                                                      TInput input3,
                                                      TInput input4,
                                                      TInput input5,
                                                      TInput input6,
                                                      TInput input7,
                                                      TInput input8,
                                                      TInput input9,
                                                      TInput input10,
                                                      TState state,
                                                      TState2 state2,
                                                      Action<TState, TState2, TInput> action)
        {
            // Trace with state int[] { 0 }, divisor 3 as state2, inputs 1 to 10, and an action
            // that counts multiples of the divisor: 3, 6 and 9 qualify, so the element ends at 3.
            action(state, state2, input);
            action(state, state2, input2);
            action(state, state2, input3);
            action(state, state2, input4);
            action(state, state2, input5);
            action(state, state2, input6);
            action(state, state2, input7);
            action(state, state2, input8);
            action(state, state2, input9);
            action(state, state2, input10);
        }
        
        /// <summary>
        /// Eleven inputs with two states. An async lambda passed as the action becomes async void,
        /// and this method moves on once each call reaches its first pending await, without waiting
        /// for completion.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2>(TInput input,
                                                      TInput input2,
                                                      TInput input3,
                                                      TInput input4,
                                                      TInput input5,
                                                      TInput input6,
                                                      TInput input7,
                                                      TInput input8,
                                                      TInput input9,
                                                      TInput input10,
                                                      TInput input11,
                                                      TState state,
                                                      TState2 state2,
                                                      Action<TState, TState2, TInput> action)
        {
            // Trace with a StringBuilder state, separator "-" as state2, inputs 'a' to 'k', and an
            // action that appends the separator before x whenever the builder is not empty: the
            // result is a-b-c-d-e-f-g-h-i-j-k.
            action(state, state2, input);
            action(state, state2, input2);
            action(state, state2, input3);
            action(state, state2, input4);
            action(state, state2, input5);
            action(state, state2, input6);
            action(state, state2, input7);
            action(state, state2, input8);
            action(state, state2, input9);
            action(state, state2, input10);
            action(state, state2, input11);
        }
        
        /// <summary>
        /// Twelve inputs with two states. Reassigning a state parameter inside the action affects
        /// only that call's parameter; the next call receives the method's original state again.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2>(TInput input,
                                                      TInput input2,
                                                      TInput input3,
                                                      TInput input4,
                                                      TInput input5,
                                                      TInput input6,
                                                      TInput input7,
                                                      TInput input8,
                                                      TInput input9,
                                                      TInput input10,
                                                      TInput input11,
                                                      TInput input12,
                                                      TState state,
                                                      TState2 state2,
                                                      Action<TState, TState2, TInput> action)
        {
            // Trace with a List<int> state, step 2 as state2, inputs 1 to 12, and an action that
            // adds x only when x % step is 0: the list ends 2, 4, 6, 8, 10, 12.
            action(state, state2, input);
            action(state, state2, input2);
            action(state, state2, input3);
            action(state, state2, input4);
            action(state, state2, input5);
            action(state, state2, input6);
            action(state, state2, input7);
            action(state, state2, input8);
            action(state, state2, input9);
            action(state, state2, input10);
            action(state, state2, input11);
            action(state, state2, input12);
        }
        
        /// <summary>
        /// Thirteen inputs with two states. The delegate parameter order is the same in every
        /// two-state form: state, state2, then input, so one lambda shape serves every input count.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2>(TInput input,
                                                      TInput input2,
                                                      TInput input3,
                                                      TInput input4,
                                                      TInput input5,
                                                      TInput input6,
                                                      TInput input7,
                                                      TInput input8,
                                                      TInput input9,
                                                      TInput input10,
                                                      TInput input11,
                                                      TInput input12,
                                                      TInput input13,
                                                      TState state,
                                                      TState2 state2,
                                                      Action<TState, TState2, TInput> action)
        {
            // Trace with state int[] { 0 }, weight 10 as state2, inputs 1 to 13, and an action
            // that adds x * weight: the element ends at 910, ten times 91.
            action(state, state2, input);
            action(state, state2, input2);
            action(state, state2, input3);
            action(state, state2, input4);
            action(state, state2, input5);
            action(state, state2, input6);
            action(state, state2, input7);
            action(state, state2, input8);
            action(state, state2, input9);
            action(state, state2, input10);
            action(state, state2, input11);
            action(state, state2, input12);
            action(state, state2, input13);
        }
        
        /// <summary>
        /// Fourteen inputs with two states. A null action throws NullReferenceException at its
        /// first invocation, before any input reaches it, so neither state is changed by the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2>(TInput input,
                                                      TInput input2,
                                                      TInput input3,
                                                      TInput input4,
                                                      TInput input5,
                                                      TInput input6,
                                                      TInput input7,
                                                      TInput input8,
                                                      TInput input9,
                                                      TInput input10,
                                                      TInput input11,
                                                      TInput input12,
                                                      TInput input13,
                                                      TInput input14,
                                                      TState state,
                                                      TState2 state2,
                                                      Action<TState, TState2, TInput> action)
        {
            // Trace with a List<int> state, limit 7 as state2, inputs 1 to 14, and an action that
            // adds x while the list Count is below the limit: the list ends 1 to 7, and the last
            // seven calls still run but add nothing.
            action(state, state2, input);
            action(state, state2, input2);
            action(state, state2, input3);
            action(state, state2, input4);
            action(state, state2, input5);
            action(state, state2, input6);
            action(state, state2, input7);
            action(state, state2, input8);
            action(state, state2, input9);
            action(state, state2, input10);
            action(state, state2, input11);
            action(state, state2, input12);
            action(state, state2, input13);
            action(state, state2, input14);
        }
        
        /// <summary>
        /// Fifteen inputs with two states. Every input is visited even when the action has nothing
        /// left to do; the method has no early exit, so an action that wants to stop must skip the
        /// rest itself, for example through a flag kept in a state.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2>(TInput input,
                                                      TInput input2,
                                                      TInput input3,
                                                      TInput input4,
                                                      TInput input5,
                                                      TInput input6,
                                                      TInput input7,
                                                      TInput input8,
                                                      TInput input9,
                                                      TInput input10,
                                                      TInput input11,
                                                      TInput input12,
                                                      TInput input13,
                                                      TInput input14,
                                                      TInput input15,
                                                      TState state,
                                                      TState2 state2,
                                                      Action<TState, TState2, TInput> action)
        {
            // Trace with a bool[] { false } flag state, target 9 as state2, inputs 1 to 15, and an
            // action that sets the flag when x equals the target: the flag turns true at input9
            // and the remaining six calls leave it true.
            action(state, state2, input);
            action(state, state2, input2);
            action(state, state2, input3);
            action(state, state2, input4);
            action(state, state2, input5);
            action(state, state2, input6);
            action(state, state2, input7);
            action(state, state2, input8);
            action(state, state2, input9);
            action(state, state2, input10);
            action(state, state2, input11);
            action(state, state2, input12);
            action(state, state2, input13);
            action(state, state2, input14);
            action(state, state2, input15);
        }
        
        /// <summary>
        /// Sixteen inputs with two states, the widest form in this family. No overload takes
        /// seventeen inputs with a three-parameter action.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2>(TInput input,
                                                      TInput input2,
                                                      TInput input3,
                                                      TInput input4,
                                                      TInput input5,
                                                      TInput input6,
                                                      TInput input7,
                                                      TInput input8,
                                                      TInput input9,
                                                      TInput input10,
                                                      TInput input11,
                                                      TInput input12,
                                                      TInput input13,
                                                      TInput input14,
                                                      TInput input15,
                                                      TInput input16,
                                                      TState state,
                                                      TState2 state2,
                                                      Action<TState, TState2, TInput> action)
        {
            // Trace with a List<int> state, scale 2 as state2, inputs 1 to 16, and an action that
            // adds x * scale: the list ends 2, 4, ..., 32, sixteen items summing to 272.
            action(state, state2, input);
            action(state, state2, input2);
            action(state, state2, input3);
            action(state, state2, input4);
            action(state, state2, input5);
            action(state, state2, input6);
            action(state, state2, input7);
            action(state, state2, input8);
            action(state, state2, input9);
            action(state, state2, input10);
            action(state, state2, input11);
            action(state, state2, input12);
            action(state, state2, input13);
            action(state, state2, input14);
            action(state, state2, input15);
            action(state, state2, input16);
        }
        
        /// <summary>
        /// Zero-input form with three states. A call such as ForEach(a, b, c, (s, t, u, o) =&gt;
        /// ...) resolves here, because a four-parameter lambda after three values leaves no room
        /// for an input. Nothing is invoked and the Obsolete warning is reported.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Obsolete(UsingEmptySequenceIsMeaninglessMessage)]
        public static void ForEach<TState, TState2, TState3>(TState state,
                                                            TState2 state2,
                                                            TState3 state3,
                                                            Action<TState, TState2, TState3, object> action)
        {
            // ничего не делает
        }

        /// <summary>
        /// One input with three states, forwarded as action(state, state2, state3, input). The
        /// states keep their method order in the delegate and the input moves to the end.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2, TState3>(TInput input,
                                                                     TState state,
                                                                     TState2 state2,
                                                                     TState3 state3,
                                                                     Action<TState, TState2, TState3, TInput> action)
        {
            // Trace with a List<int> state, minimum 1 and maximum 10 as state2 and state3, input
            // 5, and an action that adds x when min <= x <= max: the list gains 5.
            action(state, state2, state3, input);
        }

        /// <summary>
        /// Two inputs with three states. With a four-parameter lambda the three values right before
        /// it are the states, so ForEach(a, b, c, d, e, (s, t, u, x) =&gt; ...) has inputs a and b.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2, TState3>(TInput input,
                                                                     TInput input2,
                                                                     TState state,
                                                                     TState2 state2,
                                                                     TState3 state3,
                                                                     Action<TState, TState2, TState3, TInput> action)
        {
            // Trace with the same list, bounds 1 and 10, and inputs 0 and 10: 0 fails the lower
            // bound and 10 passes the inclusive upper bound, so the list gains only 10.
            action(state, state2, state3, input);
            action(state, state2, state3, input2);
        }

        /// <summary>
        /// Three inputs with three states. Each struct state is copied into every call, so bounds
        /// or options passed this way cannot be changed by one call for the next.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2, TState3>(TInput input,
                                                                     TInput input2,
                                                                     TInput input3,
                                                                     TState state,
                                                                     TState2 state2,
                                                                     TState3 state3,
                                                                     Action<TState, TState2, TState3, TInput> action)
        {
            // Trace with a StringBuilder state, "[" and "]" as state2 and state3, inputs 1, 2, 3,
            // and an action that appends open + x + close: the builder ends [1][2][3].
            action(state, state2, state3, input);
            action(state, state2, state3, input2);
            action(state, state2, state3, input3);
        }

        /// <summary>
        /// Four inputs with three states. All four generic types are inferred from their own
        /// arguments, so states can mix reference and value types freely.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2, TState3>(TInput input,
                                                                     TInput input2,
                                                                     TInput input3,
                                                                     TInput input4,
                                                                     TState state,
                                                                     TState2 state2,
                                                                     TState3 state3,
                                                                     Action<TState, TState2, TState3, TInput> action)
        {
            // Trace with state int[] { 0 }, low 2 and high 3 as the other states, inputs 1, 2, 3,
            // 4, and an action that counts x inside low..high: 2 and 3 count, so the element ends
            // at 2.
            action(state, state2, state3, input);
            action(state, state2, state3, input2);
            action(state, state2, state3, input3);
            action(state, state2, state3, input4);
        }

        /// <summary>
        /// Five inputs with three states. An exception on any input stops the remaining calls, and
        /// whatever the action already wrote into reference-type states stays there.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2, TState3>(TInput input,
                                                                     TInput input2,
                                                                     TInput input3,
                                                                     TInput input4,
                                                                     TInput input5,
                                                                     TState state,
                                                                     TState2 state2,
                                                                     TState3 state3,
                                                                     Action<TState, TState2, TState3, TInput> action)
        {
            // Trace with a List<string> state, prefix "<" and suffix ">", inputs "a" to "e", and
            // an action that adds prefix + x + suffix: the list ends <a>, <b>, <c>, <d>, <e>.
            action(state, state2, state3, input);
            action(state, state2, state3, input2);
            action(state, state2, state3, input3);
            action(state, state2, state3, input4);
            action(state, state2, state3, input5);
        }

        /// <summary>
        /// Six inputs with three states. The method passes no index; an action that needs a
        /// position can read the Count of a list state before adding, which gives 0 to 5 here.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2, TState3>(TInput input,
                                                                     TInput input2,
                                                                     TInput input3,
                                                                     TInput input4,
                                                                     TInput input5,
                                                                     TInput input6,
                                                                     TState state,
                                                                     TState2 state2,
                                                                     TState3 state3,
                                                                     Action<TState, TState2, TState3, TInput> action)
        {
            // Trace with an int[] of length 3 as state, divisor 3, increment 1, inputs 1 to 6, and
            // an action that adds the increment at index x % divisor: each of the three slots ends
            // at 2.
            action(state, state2, state3, input);
            action(state, state2, state3, input2);
            action(state, state2, state3, input3);
            action(state, state2, state3, input4);
            action(state, state2, state3, input5);
            action(state, state2, state3, input6);
        }
        
        /// <summary>
        /// Seven inputs with three states. Reassigning a state parameter in the action changes only
        /// that call's parameter; the next call gets the method's original state again.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2, TState3>(TInput input,
                                                                     TInput input2,
                                                                     TInput input3,
                                                                     TInput input4,
                                                                     TInput input5,
                                                                     TInput input6,
                                                                     TInput input7,
                                                                     TState state,
                                                                     TState2 state2,
                                                                     TState3 state3,
                                                                     Action<TState, TState2, TState3, TInput> action)
        {
            // Trace with a List<int> state, base 10 and factor 2 as the other states, inputs 1 to
            // 7, and an action that adds base + x * factor: the list ends 12, 14, 16, 18, 20, 22,
            // 24.
            action(state, state2, state3, input);
            action(state, state2, state3, input2);
            action(state, state2, state3, input3);
            action(state, state2, state3, input4);
            action(state, state2, state3, input5);
            action(state, state2, state3, input6);
            action(state, state2, state3, input7);
        }
        
        /// <summary>
        /// Eight inputs with three states. Null inputs or states are passed on without checks; the
        /// action alone decides how they are handled.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2, TState3>(TInput input,
                                                                     TInput input2,
                                                                     TInput input3,
                                                                     TInput input4,
                                                                     TInput input5,
                                                                     TInput input6,
                                                                     TInput input7,
                                                                     TInput input8,
                                                                     TState state,
                                                                     TState2 state2,
                                                                     TState3 state3,
                                                                     Action<TState, TState2, TState3, TInput> action)
        {
            // Trace with a Dictionary<int,string> state, "even" and "odd" as state2 and state3,
            // inputs 1 to 8, and an action that maps x to the matching label: four keys get even
            // and four get odd.
            action(state, state2, state3, input);
            action(state, state2, state3, input2);
            action(state, state2, state3, input3);
            action(state, state2, state3, input4);
            action(state, state2, state3, input5);
            action(state, state2, state3, input6);
            action(state, state2, state3, input7);
            action(state, state2, state3, input8);
        }
        
        /// <summary>
        /// Nine inputs with three states. When states and inputs share one type, the count of
        /// lambda parameters is the only thing that separates the last three values, the states,
        /// from the inputs.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2, TState3>(TInput input,
                                                                     TInput input2,
                                                                     TInput input3,
                                                                     TInput input4,
                                                                     TInput input5,
                                                                     TInput input6,
                                                                     TInput input7,
                                                                     TInput input8,
                                                                     TInput input9,
                                                                     TState state,
                                                                     TState2 state2,
                                                                     TState3 state3,
                                                                     Action<TState, TState2, TState3, TInput> action)
        {
            // Trace with state int[] { 0 }, low 3 and high 6, inputs 1 to 9, and an action that
            // adds x when low <= x <= high: 3 + 4 + 5 + 6 gives 18.
            action(state, state2, state3, input);
            action(state, state2, state3, input2);
            action(state, state2, state3, input3);
            action(state, state2, state3, input4);
            action(state, state2, state3, input5);
            action(state, state2, state3, input6);
            action(state, state2, state3, input7);
            action(state, state2, state3, input8);
            action(state, state2, state3, input9);
        }

        /// <summary>
        /// Ten inputs with three states. The caller evaluates each state argument once, and the
        /// value is shared across all ten calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2, TState3>(TInput input,
                                                                     TInput input2,
                                                                     TInput input3,
                                                                     TInput input4,
                                                                     TInput input5,
                                                                     TInput input6,
                                                                     TInput input7,
                                                                     TInput input8,
                                                                     TInput input9,
                                                                     TInput input10,
                                                                     TState state,
                                                                     TState2 state2,
                                                                     TState3 state3,
                                                                     Action<TState, TState2, TState3, TInput> action)
        {
            // Trace with a List<int> state, clamp bounds 3 and 8, inputs 1 to 10, and an action
            // that adds Math.Clamp(x, low, high): the list ends 3, 3, 3, 4, 5, 6, 7, 8, 8, 8.
            action(state, state2, state3, input);
            action(state, state2, state3, input2);
            action(state, state2, state3, input3);
            action(state, state2, state3, input4);
            action(state, state2, state3, input5);
            action(state, state2, state3, input6);
            action(state, state2, state3, input7);
            action(state, state2, state3, input8);
            action(state, state2, state3, input9);
            action(state, state2, state3, input10);
        }
        
        /// <summary>
        /// Eleven inputs with three states. The action returns nothing, so counts or flags must go
        /// into a reference-type state or captured data.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2, TState3>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TInput input10,
                                                              TInput input11,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              Action<TState, TState2, TState3, TInput> action)
        {
            // Trace with state int[] { 0 }, lower 5 and upper 7, inputs 1 to 11, and an action
            // that counts values outside lower..upper: 1 to 4 and 8 to 11 count, so it ends at 8.
            action(state, state2, state3, input);
            action(state, state2, state3, input2);
            action(state, state2, state3, input3);
            action(state, state2, state3, input4);
            action(state, state2, state3, input5);
            action(state, state2, state3, input6);
            action(state, state2, state3, input7);
            action(state, state2, state3, input8);
            action(state, state2, state3, input9);
            action(state, state2, state3, input10);
            action(state, state2, state3, input11);
        }
        
        /// <summary>
        /// Twelve inputs with three states. An async lambda used as the action becomes async void,
        /// so this method does not wait for any work still pending when each call returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2, TState3>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TInput input10,
                                                              TInput input11,
                                                              TInput input12,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              Action<TState, TState2, TState3, TInput> action)
        {
            // Trace with a List<string> state, "Q" and 3 as the other states, inputs 1 to 12, and
            // an action that adds "Q" + ((x - 1) / 3 + 1) only when x % 3 is 0: the list ends Q1,
            // Q2, Q3, Q4.
            action(state, state2, state3, input);
            action(state, state2, state3, input2);
            action(state, state2, state3, input3);
            action(state, state2, state3, input4);
            action(state, state2, state3, input5);
            action(state, state2, state3, input6);
            action(state, state2, state3, input7);
            action(state, state2, state3, input8);
            action(state, state2, state3, input9);
            action(state, state2, state3, input10);
            action(state, state2, state3, input11);
            action(state, state2, state3, input12);
        }
        
        /// <summary>
        /// Thirteen inputs with three states. Every input is visited; to stop early the action must
        /// check a flag kept in a state and skip its work, because the method has no way to break
        /// out.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2, TState3>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TInput input10,
                                                              TInput input11,
                                                              TInput input12,
                                                              TInput input13,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              Action<TState, TState2, TState3, TInput> action)
        {
            // Trace with a bool[] { false } state, target 4, a List<int> as state3, inputs 1 to
            // 13, and an action that adds x while the flag is clear and then sets it when x equals
            // the target: the list ends 1, 2, 3, 4.
            action(state, state2, state3, input);
            action(state, state2, state3, input2);
            action(state, state2, state3, input3);
            action(state, state2, state3, input4);
            action(state, state2, state3, input5);
            action(state, state2, state3, input6);
            action(state, state2, state3, input7);
            action(state, state2, state3, input8);
            action(state, state2, state3, input9);
            action(state, state2, state3, input10);
            action(state, state2, state3, input11);
            action(state, state2, state3, input12);
            action(state, state2, state3, input13);
        }
        
        /// <summary>
        /// Fourteen inputs with three states. A null action throws NullReferenceException on its
        /// first invocation, so no input is processed and the states are untouched.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2, TState3>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TInput input10,
                                                              TInput input11,
                                                              TInput input12,
                                                              TInput input13,
                                                              TInput input14,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              Action<TState, TState2, TState3, TInput> action)
        {
            // Trace with a List<int> state, modulus 5 and remainder 2, inputs 1 to 14, and an
            // action that adds x when x % modulus equals the remainder: the list ends 2, 7, 12.
            action(state, state2, state3, input);
            action(state, state2, state3, input2);
            action(state, state2, state3, input3);
            action(state, state2, state3, input4);
            action(state, state2, state3, input5);
            action(state, state2, state3, input6);
            action(state, state2, state3, input7);
            action(state, state2, state3, input8);
            action(state, state2, state3, input9);
            action(state, state2, state3, input10);
            action(state, state2, state3, input11);
            action(state, state2, state3, input12);
            action(state, state2, state3, input13);
            action(state, state2, state3, input14);
        }
        
        /// <summary>
        /// Fifteen inputs with three states. Calls are strictly sequential, so when the action runs
        /// on a later input it sees the effects of all earlier calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2, TState3>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TInput input10,
                                                              TInput input11,
                                                              TInput input12,
                                                              TInput input13,
                                                              TInput input14,
                                                              TInput input15,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              Action<TState, TState2, TState3, TInput> action)
        {
            // Trace with state int[] { 0 }, step 5 and threshold 40, inputs 1 to 15, and an action
            // that adds step while element 0 is below the threshold: eight calls raise it to 40
            // and the last seven add nothing.
            action(state, state2, state3, input);
            action(state, state2, state3, input2);
            action(state, state2, state3, input3);
            action(state, state2, state3, input4);
            action(state, state2, state3, input5);
            action(state, state2, state3, input6);
            action(state, state2, state3, input7);
            action(state, state2, state3, input8);
            action(state, state2, state3, input9);
            action(state, state2, state3, input10);
            action(state, state2, state3, input11);
            action(state, state2, state3, input12);
            action(state, state2, state3, input13);
            action(state, state2, state3, input14);
            action(state, state2, state3, input15);
        }
        
        /// <summary>
        /// Sixteen inputs with three states, the widest form in this family. No overload takes
        /// seventeen inputs with a four-parameter action.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2, TState3>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TInput input10,
                                                              TInput input11,
                                                              TInput input12,
                                                              TInput input13,
                                                              TInput input14,
                                                              TInput input15,
                                                              TInput input16,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              Action<TState, TState2, TState3, TInput> action)
        {
            // Trace with a List<int> state, low 4 and high 12, inputs 1 to 16, and an action that
            // adds inputs within the inclusive range: the list ends with the nine values 4 to 12.
            action(state, state2, state3, input);
            action(state, state2, state3, input2);
            action(state, state2, state3, input3);
            action(state, state2, state3, input4);
            action(state, state2, state3, input5);
            action(state, state2, state3, input6);
            action(state, state2, state3, input7);
            action(state, state2, state3, input8);
            action(state, state2, state3, input9);
            action(state, state2, state3, input10);
            action(state, state2, state3, input11);
            action(state, state2, state3, input12);
            action(state, state2, state3, input13);
            action(state, state2, state3, input14);
            action(state, state2, state3, input15);
            action(state, state2, state3, input16);
        }

        /// <summary>
        /// Zero-input form with four states. A five-parameter lambda after four values resolves
        /// here, and the call does nothing except trigger the Obsolete warning. The object
        /// parameter takes the place the input type has in the non-empty forms.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Obsolete(UsingEmptySequenceIsMeaninglessMessage)]
        public static void ForEach<TState, TState2, TState3, TState4>(TState state,
                                                                      TState2 state2,
                                                                      TState3 state3,
                                                                      TState4 state4,
                                                                      Action<TState, TState2, TState3, TState4, object> action)
        {
            // ничего не делает
        }

        /// <summary>
        /// One input with four states, forwarded as action(state, state2, state3, state4, input).
        /// Four is the most states any form accepts; a fifth context value has to be grouped into
        /// one of the four, for example as a tuple.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2, TState3, TState4>(TInput input,
                                                                              TState state,
                                                                              TState2 state2,
                                                                              TState3 state3,
                                                                              TState4 state4,
                                                                              Action<TState, TState2, TState3, TState4, TInput> action)
        {
            // Trace with a List<string> state, "(" and ")" as state2 and state3, separator "," as
            // state4, input 8, and an action that adds open + x + close + separator: the list
            // gains "(8),".
            action(state, state2, state3, state4, input);
        }

        /// <summary>
        /// Two inputs with four states. With a five-parameter lambda the four values right before
        /// it are the states, so only the values ahead of them count as inputs.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2, TState3, TState4>(TInput input,
                                                                              TInput input2,
                                                                              TState state,
                                                                              TState2 state2,
                                                                              TState3 state3,
                                                                              TState4 state4,
                                                                              Action<TState, TState2, TState3, TState4, TInput> action)
        {
            // Trace with the same states and inputs 1 and 2: the list gains "(1)," and then
            // "(2),", two entries in argument order.
            action(state, state2, state3, state4, input);
            action(state, state2, state3, state4, input2);
        }

        /// <summary>
        /// Three inputs with four states. Each state reaches every call unchanged; struct states
        /// are copied per call, so no call can change them for the next.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2, TState3, TState4>(TInput input,
                                                                              TInput input2,
                                                                              TInput input3,
                                                                              TState state,
                                                                              TState2 state2,
                                                                              TState3 state3,
                                                                              TState4 state4,
                                                                              Action<TState, TState2, TState3, TState4, TInput> action)
        {
            // Trace with state int[] { 0 }, low 1, high 5 and weight 10 as the other states,
            // inputs 0, 3, 9, and an action that adds weight for x in range: only 3 lies in 1..5,
            // so the element ends at 10... after one add of weight per match, and with weight
            // multiplied by x it would end at 30.
            action(state, state2, state3, state4, input);
            action(state, state2, state3, state4, input2);
            action(state, state2, state3, state4, input3);
        }

        /// <summary>
        /// Four inputs with four states. All five generic types are inferred separately from their
        /// own arguments, so each state can be of any type the action needs.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2, TState3, TState4>(TInput input,
                                                                              TInput input2,
                                                                              TInput input3,
                                                                              TInput input4,
                                                                              TState state,
                                                                              TState2 state2,
                                                                              TState3 state3,
                                                                              TState4 state4,
                                                                              Action<TState, TState2, TState3, TState4, TInput> action)
        {
            // Trace with a Dictionary<int,string> state, labels "small", "mid" and "large" as
            // state2 to state4, inputs 1, 5, 10, 20, and an action that labels x below 5 small,
            // below 15 mid and otherwise large: 1 small, 5 mid, 10 mid, 20 large.
            action(state, state2, state3, state4, input);
            action(state, state2, state3, state4, input2);
            action(state, state2, state3, state4, input3);
            action(state, state2, state3, state4, input4);
        }

        /// <summary>
        /// Five inputs with four states. An exception from the action on any input ends the method
        /// and skips later inputs, leaving earlier changes made through the states as they are.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2, TState3, TState4>(TInput input,
                                                                              TInput input2,
                                                                              TInput input3,
                                                                              TInput input4,
                                                                              TInput input5,
                                                                              TState state,
                                                                              TState2 state2,
                                                                              TState3 state3,
                                                                              TState4 state4,
                                                                              Action<TState, TState2, TState3, TState4, TInput> action)
        {
            // Trace with a StringBuilder state, "<", ">" and " " as state2 to state4, inputs 'a'
            // to 'e', and an action that appends open, x, close and a space: the builder ends <a>
            // <b> <c> <d> <e> with a trailing space.
            action(state, state2, state3, state4, input);
            action(state, state2, state3, state4, input2);
            action(state, state2, state3, state4, input3);
            action(state, state2, state3, state4, input4);
            action(state, state2, state3, state4, input5);
        }

        /// <summary>
        /// Six inputs with four states. No index reaches the action; reading the Count of a list
        /// state before adding gives positions 0 to 5.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2, TState3, TState4>(TInput input,
                                                                              TInput input2,
                                                                              TInput input3,
                                                                              TInput input4,
                                                                              TInput input5,
                                                                              TInput input6,
                                                                              TState state,
                                                                              TState2 state2,
                                                                              TState3 state3,
                                                                              TState4 state4,
                                                                              Action<TState, TState2, TState3, TState4, TInput> action)
        {
            // Trace with an int[] of length 2 as state, divisor 2, increment 1 and start 0, inputs
            // 1 to 6, and an action that adds the increment at index start + x % divisor: both
            // slots end at 3.
            action(state, state2, state3, state4, input);
            action(state, state2, state3, state4, input2);
            action(state, state2, state3, state4, input3);
            action(state, state2, state3, state4, input4);
            action(state, state2, state3, state4, input5);
            action(state, state2, state3, state4, input6);
        }
        
        /// <summary>
        /// Seven inputs with four states. Reassigning a state parameter inside the action changes
        /// only that call's parameter; every call starts from the method's own unchanged states.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2, TState3, TState4>(TInput input,
                                                                              TInput input2,
                                                                              TInput input3,
                                                                              TInput input4,
                                                                              TInput input5,
                                                                              TInput input6,
                                                                              TInput input7,
                                                                              TState state,
                                                                              TState2 state2,
                                                                              TState3 state3,
                                                                              TState4 state4,
                                                                              Action<TState, TState2, TState3, TState4, TInput> action)
        {
            // Trace with a List<int> state, base 100, factor 10 and offset 1, inputs 1 to 7, and
            // an action that adds base + x * factor + offset: the list ends 111, 121, 131, 141,
            // 151, 161, 171.
            action(state, state2, state3, state4, input);
            action(state, state2, state3, state4, input2);
            action(state, state2, state3, state4, input3);
            action(state, state2, state3, state4, input4);
            action(state, state2, state3, state4, input5);
            action(state, state2, state3, state4, input6);
            action(state, state2, state3, state4, input7);
        }
        
        /// <summary>
        /// Eight inputs with four states. Inputs and states pass through without checks, so nulls
        /// reach the action.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2, TState3, TState4>(TInput input,
                                                                              TInput input2,
                                                                              TInput input3,
                                                                              TInput input4,
                                                                              TInput input5,
                                                                              TInput input6,
                                                                              TInput input7,
                                                                              TInput input8,
                                                                              TState state,
                                                                              TState2 state2,
                                                                              TState3 state3,
                                                                              TState4 state4,
                                                                              Action<TState, TState2, TState3, TState4, TInput> action)
        {
            // Trace with state int[] { 0 }, low 2, high 6 and step 1, inputs 1 to 8, and an action
            // that adds step for each x in low..high: 2 through 6 qualify, so the element ends at
            // 5.
            action(state, state2, state3, state4, input);
            action(state, state2, state3, state4, input2);
            action(state, state2, state3, state4, input3);
            action(state, state2, state3, state4, input4);
            action(state, state2, state3, state4, input5);
            action(state, state2, state3, state4, input6);
            action(state, state2, state3, state4, input7);
            action(state, state2, state3, state4, input8);
        }
        
        /// <summary>
        /// Nine inputs with four states. With states and inputs of one type, only the
        /// five-parameter lambda marks the last four values as states.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2, TState3, TState4>(TInput input,
                                                                              TInput input2,
                                                                              TInput input3,
                                                                              TInput input4,
                                                                              TInput input5,
                                                                              TInput input6,
                                                                              TInput input7,
                                                                              TInput input8,
                                                                              TInput input9,
                                                                              TState state,
                                                                              TState2 state2,
                                                                              TState3 state3,
                                                                              TState4 state4,
                                                                              Action<TState, TState2, TState3, TState4, TInput> action)
        {
            // Trace with a List<int> state, modulus 3, remainder 0 and multiplier 2, inputs 1 to
            // 9, and an action that adds x * multiplier when x % modulus equals the remainder: the
            // list ends 6, 12, 18.
            action(state, state2, state3, state4, input);
            action(state, state2, state3, state4, input2);
            action(state, state2, state3, state4, input3);
            action(state, state2, state3, state4, input4);
            action(state, state2, state3, state4, input5);
            action(state, state2, state3, state4, input6);
            action(state, state2, state3, state4, input7);
            action(state, state2, state3, state4, input8);
            action(state, state2, state3, state4, input9);
        }

        /// <summary>
        /// Ten inputs with four states. The caller evaluates each state argument once, and all ten
        /// calls share it.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2, TState3, TState4>(TInput input,
                                                                              TInput input2,
                                                                              TInput input3,
                                                                              TInput input4,
                                                                              TInput input5,
                                                                              TInput input6,
                                                                              TInput input7,
                                                                              TInput input8,
                                                                              TInput input9,
                                                                              TInput input10,
                                                                              TState state,
                                                                              TState2 state2,
                                                                              TState3 state3,
                                                                              TState4 state4,
                                                                              Action<TState, TState2, TState3, TState4, TInput> action)
        {
            // Trace with state int[] { 0 }, low 3, high 7 and penalty 2, inputs 1 to 10, and an
            // action that adds x inside low..high and subtracts the penalty otherwise: 3 + 4 + 5 +
            // 6 + 7 = 25, minus five penalties of 2, ends at 15.
            action(state, state2, state3, state4, input);
            action(state, state2, state3, state4, input2);
            action(state, state2, state3, state4, input3);
            action(state, state2, state3, state4, input4);
            action(state, state2, state3, state4, input5);
            action(state, state2, state3, state4, input6);
            action(state, state2, state3, state4, input7);
            action(state, state2, state3, state4, input8);
            action(state, state2, state3, state4, input9);
            action(state, state2, state3, state4, input10);
        }
        
        /// <summary>
        /// Eleven inputs with four states. The method yields nothing; any result has to be stored
        /// in a reference-type state or in captured data.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2, TState3, TState4>(TInput input,
                                                                              TInput input2,
                                                                              TInput input3,
                                                                              TInput input4,
                                                                              TInput input5,
                                                                              TInput input6,
                                                                              TInput input7,
                                                                              TInput input8,
                                                                              TInput input9,
                                                                              TInput input10,
                                                                              TInput input11,
                                                                              TState state,
                                                                              TState2 state2,
                                                                              TState3 state3,
                                                                              TState4 state4,
                                                                              Action<TState, TState2, TState3, TState4, TInput> action)
        {
            // Trace with a List<string> state, "odd", "even" and ":" as the other states, inputs 1
            // to 11, and an action that adds x + ":" + label chosen by x % 2: six entries end in
            // odd and five in even.
            action(state, state2, state3, state4, input);
            action(state, state2, state3, state4, input2);
            action(state, state2, state3, state4, input3);
            action(state, state2, state3, state4, input4);
            action(state, state2, state3, state4, input5);
            action(state, state2, state3, state4, input6);
            action(state, state2, state3, state4, input7);
            action(state, state2, state3, state4, input8);
            action(state, state2, state3, state4, input9);
            action(state, state2, state3, state4, input10);
            action(state, state2, state3, state4, input11);
        }
        
        /// <summary>
        /// Twelve inputs with four states. An async lambda used as the action becomes async void,
        /// and the method goes on to the next input once each call reaches a pending await.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2, TState3, TState4>(TInput input,
                                                                              TInput input2,
                                                                              TInput input3,
                                                                              TInput input4,
                                                                              TInput input5,
                                                                              TInput input6,
                                                                              TInput input7,
                                                                              TInput input8,
                                                                              TInput input9,
                                                                              TInput input10,
                                                                              TInput input11,
                                                                              TInput input12,
                                                                              TState state,
                                                                              TState2 state2,
                                                                              TState3 state3,
                                                                              TState4 state4,
                                                                              Action<TState, TState2, TState3, TState4, TInput> action)
        {
            // Trace with an int[] of length 4 as state, group size 3, start 1 and increment 1,
            // inputs 1 to 12, and an action that adds the increment at index (x - start) / size:
            // each of the four slots ends at 3.
            action(state, state2, state3, state4, input);
            action(state, state2, state3, state4, input2);
            action(state, state2, state3, state4, input3);
            action(state, state2, state3, state4, input4);
            action(state, state2, state3, state4, input5);
            action(state, state2, state3, state4, input6);
            action(state, state2, state3, state4, input7);
            action(state, state2, state3, state4, input8);
            action(state, state2, state3, state4, input9);
            action(state, state2, state3, state4, input10);
            action(state, state2, state3, state4, input11);
            action(state, state2, state3, state4, input12);
        }
        
        /// <summary>
        /// Thirteen inputs with four states. The method has no early exit; an action that should
        /// stop after some input must check a flag kept in a state.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2, TState3, TState4>(TInput input,
                                                                              TInput input2,
                                                                              TInput input3,
                                                                              TInput input4,
                                                                              TInput input5,
                                                                              TInput input6,
                                                                              TInput input7,
                                                                              TInput input8,
                                                                              TInput input9,
                                                                              TInput input10,
                                                                              TInput input11,
                                                                              TInput input12,
                                                                              TInput input13,
                                                                              TState state,
                                                                              TState2 state2,
                                                                              TState3 state3,
                                                                              TState4 state4,
                                                                              Action<TState, TState2, TState3, TState4, TInput> action)
        {
            // Trace with a List<int> state, stop value 6, a bool[] { false } flag and multiplier
            // 1, inputs 1 to 13, and an action that adds x * multiplier while the flag is clear,
            // then sets the flag when x equals the stop value: the list ends 1 to 6.
            action(state, state2, state3, state4, input);
            action(state, state2, state3, state4, input2);
            action(state, state2, state3, state4, input3);
            action(state, state2, state3, state4, input4);
            action(state, state2, state3, state4, input5);
            action(state, state2, state3, state4, input6);
            action(state, state2, state3, state4, input7);
            action(state, state2, state3, state4, input8);
            action(state, state2, state3, state4, input9);
            action(state, state2, state3, state4, input10);
            action(state, state2, state3, state4, input11);
            action(state, state2, state3, state4, input12);
            action(state, state2, state3, state4, input13);
        }
        
        /// <summary>
        /// Fourteen inputs with four states. A null action throws NullReferenceException on its
        /// first invocation, before any input or state is used.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2, TState3, TState4>(TInput input,
                                                                              TInput input2,
                                                                              TInput input3,
                                                                              TInput input4,
                                                                              TInput input5,
                                                                              TInput input6,
                                                                              TInput input7,
                                                                              TInput input8,
                                                                              TInput input9,
                                                                              TInput input10,
                                                                              TInput input11,
                                                                              TInput input12,
                                                                              TInput input13,
                                                                              TInput input14,
                                                                              TState state,
                                                                              TState2 state2,
                                                                              TState3 state3,
                                                                              TState4 state4,
                                                                              Action<TState, TState2, TState3, TState4, TInput> action)
        {
            // Trace with a List<int> state, modulus 4, remainder 1 and offset 0, inputs 1 to 14,
            // and an action that adds x + offset when x % modulus equals the remainder: the list
            // ends 1, 5, 9, 13.
            action(state, state2, state3, state4, input);
            action(state, state2, state3, state4, input2);
            action(state, state2, state3, state4, input3);
            action(state, state2, state3, state4, input4);
            action(state, state2, state3, state4, input5);
            action(state, state2, state3, state4, input6);
            action(state, state2, state3, state4, input7);
            action(state, state2, state3, state4, input8);
            action(state, state2, state3, state4, input9);
            action(state, state2, state3, state4, input10);
            action(state, state2, state3, state4, input11);
            action(state, state2, state3, state4, input12);
            action(state, state2, state3, state4, input13);
            action(state, state2, state3, state4, input14);
        }
        
        /// <summary>
        /// Fifteen inputs with four states. Calls run one at a time in argument order, each seeing
        /// what the earlier ones did to shared states.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2, TState3, TState4>(TInput input,
                                                                              TInput input2,
                                                                              TInput input3,
                                                                              TInput input4,
                                                                              TInput input5,
                                                                              TInput input6,
                                                                              TInput input7,
                                                                              TInput input8,
                                                                              TInput input9,
                                                                              TInput input10,
                                                                              TInput input11,
                                                                              TInput input12,
                                                                              TInput input13,
                                                                              TInput input14,
                                                                              TInput input15,
                                                                              TState state,
                                                                              TState2 state2,
                                                                              TState3 state3,
                                                                              TState4 state4,
                                                                              Action<TState, TState2, TState3, TState4, TInput> action)
        {
            // Trace with state int[] { 0 }, step 3, cap 18 and scale 1, inputs 1 to 15, and an
            // action that adds step * scale while the result would not exceed the cap: it climbs
            // 3, 6, 9, 12, 15, 18 over six calls and the other nine add nothing.
            action(state, state2, state3, state4, input);
            action(state, state2, state3, state4, input2);
            action(state, state2, state3, state4, input3);
            action(state, state2, state3, state4, input4);
            action(state, state2, state3, state4, input5);
            action(state, state2, state3, state4, input6);
            action(state, state2, state3, state4, input7);
            action(state, state2, state3, state4, input8);
            action(state, state2, state3, state4, input9);
            action(state, state2, state3, state4, input10);
            action(state, state2, state3, state4, input11);
            action(state, state2, state3, state4, input12);
            action(state, state2, state3, state4, input13);
            action(state, state2, state3, state4, input14);
            action(state, state2, state3, state4, input15);
        }
        
        /// <summary>
        /// Sixteen inputs with four states, the widest form of the widest family; sixteen inputs
        /// and four states are the upper limits across all ForEach overloads.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void ForEach<TInput, TState, TState2, TState3, TState4>(TInput input,
                                                                              TInput input2,
                                                                              TInput input3,
                                                                              TInput input4,
                                                                              TInput input5,
                                                                              TInput input6,
                                                                              TInput input7,
                                                                              TInput input8,
                                                                              TInput input9,
                                                                              TInput input10,
                                                                              TInput input11,
                                                                              TInput input12,
                                                                              TInput input13,
                                                                              TInput input14,
                                                                              TInput input15,
                                                                              TInput input16,
                                                                              TState state,
                                                                              TState2 state2,
                                                                              TState3 state3,
                                                                              TState4 state4,
                                                                              Action<TState, TState2, TState3, TState4, TInput> action)
        {
            // Trace with a List<int> state, low 5, high 10 and scale 3, inputs 1 to 16, and an
            // action that adds x * scale for x in low..high: the list ends 15, 18, 21, 24, 27, 30.
            action(state, state2, state3, state4, input);
            action(state, state2, state3, state4, input2);
            action(state, state2, state3, state4, input3);
            action(state, state2, state3, state4, input4);
            action(state, state2, state3, state4, input5);
            action(state, state2, state3, state4, input6);
            action(state, state2, state3, state4, input7);
            action(state, state2, state3, state4, input8);
            action(state, state2, state3, state4, input9);
            action(state, state2, state3, state4, input10);
            action(state, state2, state3, state4, input11);
            action(state, state2, state3, state4, input12);
            action(state, state2, state3, state4, input13);
            action(state, state2, state3, state4, input14);
            action(state, state2, state3, state4, input15);
            action(state, state2, state3, state4, input16);
        }

        #endregion

        #region Any

        /// <summary>
        /// Zero-input form returning false: with no elements none can satisfy the predicate, the
        /// same answer Enumerable.Any gives for an empty sequence. The predicate is never invoked,
        /// so passing null raises no exception, and the Obsolete attribute flags each call.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Obsolete(UsingEmptySequenceIsMeaninglessMessage)]
        public static bool Any_NonShortCircuit(Func<object, bool> predicate)
        {
            // The result does not depend on the predicate at all, so any lambda, even one that
            // would throw, yields false here.
            return false;
        }

        /// <summary>
        /// One-input form: the result is exactly the predicate's answer for input, since a single
        /// value has nothing to be combined with.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput>(TInput input,
                                                       Func<TInput, bool> predicate)
        {
            // With x => x % 2 == 0, input 4 returns true and input 5 returns false. A null
            // predicate throws NullReferenceException here.
            return predicate(input);
        }

        /// <summary>
        /// Two-input form using the bool | operator rather than ||. Both operands are always
        /// evaluated, left to right, so predicate(input2) runs even when predicate(input) has
        /// already returned true; with || it would be skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput>(TInput input,
                                                       TInput input2,
                                                       Func<TInput, bool> predicate)
        {
            // Trace with inputs 8 and 3 and x => x > 5: the first call returns true, the second
            // still runs and returns false, and true | false gives true after two predicate calls.
            return predicate(input)
                | predicate(input2);
        }

        /// <summary>
        /// Three-input form. Every predicate runs, so side effects in the predicate, such as
        /// logging each value, happen for all three inputs whatever the outcome.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput>(TInput input,
                                                       TInput input2,
                                                       TInput input3,
                                                       Func<TInput, bool> predicate)
        {
            // Trace with inputs 3, 8, 5 and x => x > 6: false | true | false is true, with the
            // predicate invoked on all three values in order.
            return predicate(input)
                | predicate(input2)
                | predicate(input3);
        }

        /// <summary>
        /// Four-input form. The result is false only when all four calls return false; once any
        /// call returns true, the combined value can no longer become false.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput>(TInput input,
                                                       TInput input2,
                                                       TInput input3,
                                                       TInput input4,
                                                       Func<TInput, bool> predicate)
        {
            // Trace with inputs 1, 2, 3, 4 and x => x > 10: every call returns false, so the
            // result is false after four evaluations.
            return predicate(input)
                | predicate(input2)
                | predicate(input3)
                | predicate(input4);
        }

        /// <summary>
        /// Five-input form. If a predicate call throws, the exception leaves the method, no result
        /// is returned, and the inputs after it are not evaluated.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput>(TInput input,
                                                       TInput input2,
                                                       TInput input3,
                                                       TInput input4,
                                                       TInput input5,
                                                       Func<TInput, bool> predicate)
        {
            // Trace with inputs "a", null, "b", "c", null and string.IsNullOrEmpty: calls two and
            // five return true, the rest false, and the result is true after all five calls.
            return predicate(input)
                | predicate(input2)
                | predicate(input3)
                | predicate(input4)
                | predicate(input5);
        }

        /// <summary>
        /// Six-input form. Operands are evaluated in written order, so the predicate sees input
        /// first and input6 last; the result itself does not depend on that order, because | on
        /// bool is commutative.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput>(TInput input,
                                                       TInput input2,
                                                       TInput input3,
                                                       TInput input4,
                                                       TInput input5,
                                                       TInput input6,
                                                       Func<TInput, bool> predicate)
        {
            // Trace with inputs 10, 20, 30, 40, 50, 60 and x => x == 30: only the third call
            // returns true, yet all six calls run and the result is true.
            return predicate(input)
                | predicate(input2)
                | predicate(input3)
                | predicate(input4)
                | predicate(input5)
                | predicate(input6);
        }

        /// <summary>
        /// Seven-input form. A predicate that counts its own calls through captured data gains
        /// exactly seven, whatever the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput>(TInput input,
                                                       TInput input2,
                                                       TInput input3,
                                                       TInput input4,
                                                       TInput input5,
                                                       TInput input6,
                                                       TInput input7,
                                                       Func<TInput, bool> predicate)
        {
            // Trace with inputs 1 through 7 and x => x % 7 == 0 that also increments a captured
            // counter: the result is true because of input7, and the counter rises by seven.
            return predicate(input)
                | predicate(input2)
                | predicate(input3)
                | predicate(input4)
                | predicate(input5)
                | predicate(input6)
                | predicate(input7);
        }

        /// <summary>
        /// Eight-input form. Null inputs reach the predicate unchanged; nothing is filtered before
        /// evaluation.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput>(TInput input,
                                                       TInput input2,
                                                       TInput input3,
                                                       TInput input4,
                                                       TInput input5,
                                                       TInput input6,
                                                       TInput input7,
                                                       TInput input8,
                                                       Func<TInput, bool> predicate)
        {
            // Trace with eight strings where only the fifth is null and s => s == null: the fifth
            // call returns true, the result is true, and all eight comparisons run.
            return predicate(input)
                | predicate(input2)
                | predicate(input3)
                | predicate(input4)
                | predicate(input5)
                | predicate(input6)
                | predicate(input7)
                | predicate(input8);
        }

        /// <summary>
        /// Nine-input form. Each bool result is merged with | in turn, without stopping at the
        /// first true.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput>(TInput input,
                                                       TInput input2,
                                                       TInput input3,
                                                       TInput input4,
                                                       TInput input5,
                                                       TInput input6,
                                                       TInput input7,
                                                       TInput input8,
                                                       TInput input9,
                                                       Func<TInput, bool> predicate)
        {
            // Trace with inputs 2, 4, 6, 8, 10, 12, 14, 16, 18 and x => x % 2 == 1: all nine calls
            // return false, so the result is false.
            return predicate(input)
                | predicate(input2)
                | predicate(input3)
                | predicate(input4)
                | predicate(input5)
                | predicate(input6)
                | predicate(input7)
                | predicate(input8)
                | predicate(input9);
        }

        /// <summary>
        /// Ten-input form. Inference needs one TInput for all ten arguments, and a one-parameter
        /// lambda keeps the call out of the state-taking forms.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput>(TInput input,
                                                       TInput input2,
                                                       TInput input3,
                                                       TInput input4,
                                                       TInput input5,
                                                       TInput input6,
                                                       TInput input7,
                                                       TInput input8,
                                                       TInput input9,
                                                       TInput input10,
                                                       Func<TInput, bool> predicate)
        {
            // Trace with inputs 1 to 10 and x => x * x > 90: only 10 squared, 100, exceeds 90, so
            // the last call alone returns true and the result is true.
            return predicate(input)
                | predicate(input2)
                | predicate(input3)
                | predicate(input4)
                | predicate(input5)
                | predicate(input6)
                | predicate(input7)
                | predicate(input8)
                | predicate(input9)
                | predicate(input10);
        }

        /// <summary>
        /// Eleven-input form. Func&lt;TInput, bool&gt; must return bool directly, so an async
        /// lambda, which yields a task, cannot be passed as the predicate.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput>(TInput input,
                                                       TInput input2,
                                                       TInput input3,
                                                       TInput input4,
                                                       TInput input5,
                                                       TInput input6,
                                                       TInput input7,
                                                       TInput input8,
                                                       TInput input9,
                                                       TInput input10,
                                                       TInput input11,
                                                       Func<TInput, bool> predicate)
        {
            // Trace with inputs 0 to 10 and x => x < 0: no call returns true, so the result is
            // false after eleven calls.
            return predicate(input)
                | predicate(input2)
                | predicate(input3)
                | predicate(input4)
                | predicate(input5)
                | predicate(input6)
                | predicate(input7)
                | predicate(input8)
                | predicate(input9)
                | predicate(input10)
                | predicate(input11);
        }

        /// <summary>
        /// Twelve-input form. All twelve predicates run before the result is known, so the cost is
        /// always twelve calls, even when the first input already matches.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput>(TInput input,
                                                       TInput input2,
                                                       TInput input3,
                                                       TInput input4,
                                                       TInput input5,
                                                       TInput input6,
                                                       TInput input7,
                                                       TInput input8,
                                                       TInput input9,
                                                       TInput input10,
                                                       TInput input11,
                                                       TInput input12,
                                                       Func<TInput, bool> predicate)
        {
            // Trace with inputs 1 to 12 and x => x == 1: the first call returns true and eleven
            // more still run, giving true.
            return predicate(input)
                | predicate(input2)
                | predicate(input3)
                | predicate(input4)
                | predicate(input5)
                | predicate(input6)
                | predicate(input7)
                | predicate(input8)
                | predicate(input9)
                | predicate(input10)
                | predicate(input11)
                | predicate(input12);
        }

        /// <summary>
        /// Thirteen-input form. Because every call runs, a predicate with side effects changes
        /// shared data for all thirteen inputs, including those after a match.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput>(TInput input,
                                                       TInput input2,
                                                       TInput input3,
                                                       TInput input4,
                                                       TInput input5,
                                                       TInput input6,
                                                       TInput input7,
                                                       TInput input8,
                                                       TInput input9,
                                                       TInput input10,
                                                       TInput input11,
                                                       TInput input12,
                                                       TInput input13,
                                                       Func<TInput, bool> predicate)
        {
            // Trace with inputs 1 to 13 and a predicate that adds x to a captured List<int> and
            // returns x > 12: the list ends with all thirteen values, and the result is true
            // because of input13.
            return predicate(input)
                | predicate(input2)
                | predicate(input3)
                | predicate(input4)
                | predicate(input5)
                | predicate(input6)
                | predicate(input7)
                | predicate(input8)
                | predicate(input9)
                | predicate(input10)
                | predicate(input11)
                | predicate(input12)
                | predicate(input13);
        }

        /// <summary>
        /// Fourteen-input form. A null predicate throws NullReferenceException at the first
        /// invocation, before any input is tested.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput>(TInput input,
                                                       TInput input2,
                                                       TInput input3,
                                                       TInput input4,
                                                       TInput input5,
                                                       TInput input6,
                                                       TInput input7,
                                                       TInput input8,
                                                       TInput input9,
                                                       TInput input10,
                                                       TInput input11,
                                                       TInput input12,
                                                       TInput input13,
                                                       TInput input14,
                                                       Func<TInput, bool> predicate)
        {
            // Trace with inputs 1 to 14 and x => x % 5 == 0: the calls on 5 and 10 return true, so
            // the result is true, and all fourteen calls still run.
            return predicate(input)
                | predicate(input2)
                | predicate(input3)
                | predicate(input4)
                | predicate(input5)
                | predicate(input6)
                | predicate(input7)
                | predicate(input8)
                | predicate(input9)
                | predicate(input10)
                | predicate(input11)
                | predicate(input12)
                | predicate(input13)
                | predicate(input14);
        }

        /// <summary>
        /// Fifteen-input form. Struct inputs are passed as copies, so a predicate that modifies its
        /// parameter affects neither the caller nor the other inputs.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput>(TInput input,
                                                       TInput input2,
                                                       TInput input3,
                                                       TInput input4,
                                                       TInput input5,
                                                       TInput input6,
                                                       TInput input7,
                                                       TInput input8,
                                                       TInput input9,
                                                       TInput input10,
                                                       TInput input11,
                                                       TInput input12,
                                                       TInput input13,
                                                       TInput input14,
                                                       TInput input15,
                                                       Func<TInput, bool> predicate)
        {
            // Trace with inputs 1 to 15 and x => x > 15: every call returns false, and the result
            // is false after fifteen calls.
            return predicate(input)
                | predicate(input2)
                | predicate(input3)
                | predicate(input4)
                | predicate(input5)
                | predicate(input6)
                | predicate(input7)
                | predicate(input8)
                | predicate(input9)
                | predicate(input10)
                | predicate(input11)
                | predicate(input12)
                | predicate(input13)
                | predicate(input14)
                | predicate(input15);
        }

        /// <summary>
        /// Sixteen-input form, the widest without state. No overload accepts seventeen inputs with
        /// a one-parameter predicate.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput>(TInput input,
                                                       TInput input2,
                                                       TInput input3,
                                                       TInput input4,
                                                       TInput input5,
                                                       TInput input6,
                                                       TInput input7,
                                                       TInput input8,
                                                       TInput input9,
                                                       TInput input10,
                                                       TInput input11,
                                                       TInput input12,
                                                       TInput input13,
                                                       TInput input14,
                                                       TInput input15,
                                                       TInput input16,
                                                       Func<TInput, bool> predicate)
        {
            // Trace with inputs 1 to 16 and x => x == 16: only the last call returns true, and the
            // result is true.
            return predicate(input)
                | predicate(input2)
                | predicate(input3)
                | predicate(input4)
                | predicate(input5)
                | predicate(input6)
                | predicate(input7)
                | predicate(input8)
                | predicate(input9)
                | predicate(input10)
                | predicate(input11)
                | predicate(input12)
                | predicate(input13)
                | predicate(input14)
                | predicate(input15)
                | predicate(input16);
        }

        /// <summary>
        /// Zero-input form with one state, returning false without calling the predicate. A call
        /// with one value and a two-parameter lambda lands here, because once that value is taken
        /// as the state no input remains.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Obsolete(UsingEmptySequenceIsMeaninglessMessage)]
        public static bool Any_NonShortCircuit<TState>(TState state,
                                                      Func<TState, object, bool> predicate)
        {
            // The state argument is ignored, so any state, null included, yields false.
            return false;
        }

        /// <summary>
        /// One input with one state, returning predicate(state, input). As in the ForEach forms,
        /// the state comes after the input in the call but first in the delegate.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState>(TInput input,
                                                              TState state,
                                                              Func<TState, TInput, bool> predicate)
        {
            // Trace with state 10, input 12 and (limit, x) => x > limit: 12 > 10, so the result is
            // true.
            return predicate(state, input);
        }

        /// <summary>
        /// Two inputs with one state. Both predicate calls get the same state and both run, because
        /// | does not short-circuit.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState>(TInput input,
                                                              TInput input2,
                                                              TState state,
                                                              Func<TState, TInput, bool> predicate)
        {
            // Trace with state 10 and inputs 11 and 3: the first call is true, the second still
            // runs and is false, so true | false gives true.
            return predicate(state, input) | predicate(state, input2);
        }

        /// <summary>
        /// Three inputs with one state. The state lets the predicate read context, such as a limit,
        /// from its parameters instead of capturing it.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TState state,
                                                              Func<TState, TInput, bool> predicate)
        {
            // Trace with state 5, inputs 1, 2, 3 and (limit, x) => x >= limit: all three calls
            // return false, so the result is false.
            return predicate(state, input) | predicate(state, input2) | predicate(state, input3);
        }

        /// <summary>
        /// Four inputs with one state. A struct state arrives as a copy in each call, so a
        /// predicate cannot keep a running value in it; a reference-type state can.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TState state,
                                                              Func<TState, TInput, bool> predicate)
        {
            // Trace with a HashSet<int> state holding 4 and 9, inputs 1, 4, 6, 9 and (set, x) =>
            // set.Contains(x): the second and fourth calls return true and the result is true.
            return predicate(state, input) | predicate(state, input2) | predicate(state, input3)
                 | predicate(state, input4);
        }

        /// <summary>
        /// Five inputs with one state. If the predicate throws for one input, no result is returned
        /// and the inputs after it are not evaluated.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TState state,
                                                              Func<TState, TInput, bool> predicate)
        {
            // Trace with state "ab", inputs "x", "ab", "y", "ab", "z" and (s, x) => x == s: two
            // calls match, and the result is true after five calls.
            return predicate(state, input) | predicate(state, input2) | predicate(state, input3)
                 | predicate(state, input4) | predicate(state, input5);
        }

        /// <summary>
        /// Six inputs with one state. TInput and TState are inferred separately, so the state may
        /// be of whatever type the predicate needs.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TState state,
                                                              Func<TState, TInput, bool> predicate)
        {
            // Trace with state int[] { 0 }, inputs 1 to 6, and a predicate that adds x to element
            // 0 and returns x > 6: the element ends at 21 and the result is false.
            return predicate(state, input) | predicate(state, input2) | predicate(state, input3)
                 | predicate(state, input4) | predicate(state, input5) | predicate(state, input6);
        }

        /// <summary>
        /// Seven inputs with one state. When the state has the same type as the inputs, the
        /// two-parameter lambda alone marks the last value as the state.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TState state,
                                                              Func<TState, TInput, bool> predicate)
        {
            // Trace with state 7, inputs 1 to 7 and (t, x) => x == t: only the seventh call
            // matches, so the result is true.
            return predicate(state, input) | predicate(state, input2) | predicate(state, input3)
                 | predicate(state, input4) | predicate(state, input5) | predicate(state, input6)
                 | predicate(state, input7);
        }

        /// <summary>
        /// Eight inputs with one state. Every predicate call runs, so side effects on a
        /// reference-type state happen for all eight inputs.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TState state,
                                                              Func<TState, TInput, bool> predicate)
        {
            // Trace with a List<int> state, inputs 1 to 8, and a predicate that adds x and returns
            // x == 3: the list ends with all eight values and the result is true.
            return predicate(state, input) | predicate(state, input2) | predicate(state, input3)
                 | predicate(state, input4) | predicate(state, input5) | predicate(state, input6)
                 | predicate(state, input7) | predicate(state, input8);
        }

        /// <summary>
        /// Nine inputs with one state. A null predicate throws NullReferenceException at the first
        /// call, before any input is tested.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TState state,
                                                              Func<TState, TInput, bool> predicate)
        {
            // Trace with state 100, inputs 10, 20, ..., 90 and (limit, x) => x >= limit: no call
            // matches and the result is false.
            return predicate(state, input) | predicate(state, input2) | predicate(state, input3)
                 | predicate(state, input4) | predicate(state, input5) | predicate(state, input6)
                 | predicate(state, input7) | predicate(state, input8) | predicate(state, input9);
        }

        /// <summary>
        /// Ten inputs with one state. The caller evaluates the state argument once, and the same
        /// value is passed to every call.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TInput input10,
                                                              TState state,
                                                              Func<TState, TInput, bool> predicate)
        {
            // Trace with state 3, inputs 1 to 10 and (d, x) => x % d == 0: the calls on 3, 6 and 9
            // return true, so the result is true.
            return predicate(state, input) | predicate(state, input2) | predicate(state, input3)
                 | predicate(state, input4) | predicate(state, input5) | predicate(state, input6)
                 | predicate(state, input7) | predicate(state, input8) | predicate(state, input9)
                 | predicate(state, input10);
        }

        /// <summary>
        /// Eleven inputs with one state. The predicate must return bool synchronously, so
        /// asynchronous checks cannot be passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TInput input10,
                                                              TInput input11,
                                                              TState state,
                                                              Func<TState, TInput, bool> predicate)
        {
            // Trace with state 'e', inputs 'a' to 'k' and (c, x) => x == c: only the fifth call
            // matches, so the result is true after eleven calls.
            return predicate(state, input) | predicate(state, input2) | predicate(state, input3)
                 | predicate(state, input4) | predicate(state, input5) | predicate(state, input6)
                 | predicate(state, input7) | predicate(state, input8) | predicate(state, input9)
                 | predicate(state, input10) | predicate(state, input11);
        }

        /// <summary>
        /// Twelve inputs with one state. Reassigning the state parameter inside the predicate does
        /// not affect later calls, which still receive the method's original state.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TInput input10,
                                                              TInput input11,
                                                              TInput input12,
                                                              TState state,
                                                              Func<TState, TInput, bool> predicate)
        {
            // Trace with state 0, inputs 1 to 12 and (z, x) => x == z: none match and the result
            // is false.
            return predicate(state, input) | predicate(state, input2) | predicate(state, input3)
                 | predicate(state, input4) | predicate(state, input5) | predicate(state, input6)
                 | predicate(state, input7) | predicate(state, input8) | predicate(state, input9)
                 | predicate(state, input10) | predicate(state, input11) | predicate(state, input12);
        }

        /// <summary>
        /// Thirteen inputs with one state. As each operand is or-ed in, the combined value can only
        /// move from false to true, never back.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TInput input10,
                                                              TInput input11,
                                                              TInput input12,
                                                              TInput input13,
                                                              TState state,
                                                              Func<TState, TInput, bool> predicate)
        {
            // Trace with a string[] state holding "m", inputs "a" to "m" and (arr, x) =>
            // Array.IndexOf(arr, x) >= 0: only the thirteenth call is true, and the result is
            // true.
            return predicate(state, input) | predicate(state, input2) | predicate(state, input3)
                 | predicate(state, input4) | predicate(state, input5) | predicate(state, input6)
                 | predicate(state, input7) | predicate(state, input8) | predicate(state, input9)
                 | predicate(state, input10) | predicate(state, input11) | predicate(state, input12)
                 | predicate(state, input13);
        }

        /// <summary>
        /// Fourteen inputs with one state. The cost is always fourteen predicate calls, whatever
        /// the inputs.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TInput input10,
                                                              TInput input11,
                                                              TInput input12,
                                                              TInput input13,
                                                              TInput input14,
                                                              TState state,
                                                              Func<TState, TInput, bool> predicate)
        {
            // Trace with state 15, inputs 1 to 14 and (limit, x) => x >= limit: all fourteen are
            // false and the result is false.
            return predicate(state, input) | predicate(state, input2) | predicate(state, input3)
                 | predicate(state, input4) | predicate(state, input5) | predicate(state, input6)
                 | predicate(state, input7) | predicate(state, input8) | predicate(state, input9)
                 | predicate(state, input10) | predicate(state, input11) | predicate(state, input12)
                 | predicate(state, input13) | predicate(state, input14);
        }

        /// <summary>
        /// Fifteen inputs with one state. Null inputs and a null state are forwarded unchecked, and
        /// the predicate decides how to handle them.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TInput input10,
                                                              TInput input11,
                                                              TInput input12,
                                                              TInput input13,
                                                              TInput input14,
                                                              TInput input15,
                                                              TState state,
                                                              Func<TState, TInput, bool> predicate)
        {
            // Trace with state 8, inputs 1 to 15 and (n, x) => x * 2 == n: only input4 doubles to
            // 8, so the result is true.
            return predicate(state, input) | predicate(state, input2) | predicate(state, input3)
                 | predicate(state, input4) | predicate(state, input5) | predicate(state, input6)
                 | predicate(state, input7) | predicate(state, input8) | predicate(state, input9)
                 | predicate(state, input10) | predicate(state, input11) | predicate(state, input12)
                 | predicate(state, input13) | predicate(state, input14) | predicate(state, input15);
        }

        /// <summary>
        /// Sixteen inputs with one state, the widest form in this family. No overload takes
        /// seventeen inputs with a two-parameter predicate.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TInput input10,
                                                              TInput input11,
                                                              TInput input12,
                                                              TInput input13,
                                                              TInput input14,
                                                              TInput input15,
                                                              TInput input16,
                                                              TState state,
                                                              Func<TState, TInput, bool> predicate)
        {
            // Trace with state 17, inputs 1 to 16 and (limit, x) => x >= limit: every call is
            // false and the result is false.
            return predicate(state, input) | predicate(state, input2) | predicate(state, input3)
                 | predicate(state, input4) | predicate(state, input5) | predicate(state, input6)
                 | predicate(state, input7) | predicate(state, input8) | predicate(state, input9)
                 | predicate(state, input10) | predicate(state, input11) | predicate(state, input12)
                 | predicate(state, input13) | predicate(state, input14) | predicate(state, input15)
                 | predicate(state, input16);
        }

        /// <summary>
        /// Zero-input form with two states, returning false with neither state nor predicate used.
        /// Two values before a three-parameter lambda resolve here, since no value is left to be an
        /// input.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Obsolete(UsingEmptySequenceIsMeaninglessMessage)]
        public static bool Any_NonShortCircuit<TState, TState2>(TState state,
                                                      TState2 state2,
                                                      Func<TState, TState2, object, bool> predicate)
        {
            // The predicate is never called, so any predicate, even one that would throw, yields
            // false.
            return false;
        }

        /// <summary>
        /// One input with two states, returning predicate(state, state2, input). The states keep
        /// their order and the input goes last.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2>(TInput input,
                                                              TState state,
                                                              TState2 state2,
                                                              Func<TState, TState2, TInput, bool> predicate)
        {
            // Trace with bounds 1 and 10 as state and state2, input 5, and (lo, hi, x) => x >= lo
            // && x <= hi: the result is true.
            return predicate(state, state2, input);
        }

        /// <summary>
        /// Two inputs with two states. With a three-parameter lambda the two values right before it
        /// are the states, and both predicate calls run.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2>(TInput input,
                                                              TInput input2,
                                                              TState state,
                                                              TState2 state2,
                                                              Func<TState, TState2, TInput, bool> predicate)
        {
            // Trace with bounds 1 and 10 and inputs 0 and 11: both calls are false, so false |
            // false gives false.
            return predicate(state, state2, input) | predicate(state, state2, input2);
        }

        /// <summary>
        /// Three inputs with two states. Each struct state is copied per call, so no call can
        /// change the bounds or options the next one sees.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TState state,
                                                              TState2 state2,
                                                              Func<TState, TState2, TInput, bool> predicate)
        {
            // Trace with bounds 1 and 10 and inputs 0, 10, 20: only 10 falls inside the inclusive
            // range, so the result is true after three calls.
            return predicate(state, state2, input) | predicate(state, state2, input2)
                 | predicate(state, state2, input3);
        }

        /// <summary>
        /// Four inputs with two states. The three generic types are inferred separately, so the
        /// states need not share a type with each other or with the inputs.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TState state,
                                                              TState2 state2,
                                                              Func<TState, TState2, TInput, bool> predicate)
        {
            // Trace with a Dictionary<string,int> state, minimum 3 as state2, keys "a", "b", "c",
            // "d" where only "c" maps to 5, and a predicate that checks TryGetValue and value >=
            // min: only "c" passes, so the result is true.
            return predicate(state, state2, input) | predicate(state, state2, input2)
                 | predicate(state, state2, input3) | predicate(state, state2, input4);
        }

        /// <summary>
        /// Five inputs with two states. A predicate that throws ends the method without a result,
        /// and the later inputs are not evaluated.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TState state,
                                                              TState2 state2,
                                                              Func<TState, TState2, TInput, bool> predicate)
        {
            // Trace with modulus 4, remainder 3, inputs 1 to 5 and (m, r, x) => x % m == r: only
            // input3 matches, so the result is true.
            return predicate(state, state2, input) | predicate(state, state2, input2)
                 | predicate(state, state2, input3) | predicate(state, state2, input4)
                 | predicate(state, state2, input5);
        }

        /// <summary>
        /// Six inputs with two states. All six predicate calls run even after a match, so side
        /// effects through the states happen for every input.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TState state,
                                                              TState2 state2,
                                                              Func<TState, TState2, TInput, bool> predicate)
        {
            // Trace with a List<int> log state, threshold 4, inputs 1 to 6, and a predicate that
            // logs x and returns x > threshold: the log ends with all six values and the result is
            // true.
            return predicate(state, state2, input) | predicate(state, state2, input2)
                 | predicate(state, state2, input3) | predicate(state, state2, input4)
                 | predicate(state, state2, input5) | predicate(state, state2, input6);
        }

        /// <summary>
        /// Seven inputs with two states. When states and inputs share one type, only the
        /// three-parameter lambda marks the last two values as states.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TState state,
                                                              TState2 state2,
                                                              Func<TState, TState2, TInput, bool> predicate)
        {
            // Trace with bounds 8 and 9, inputs 1 to 7 and an inclusive range check: no input
            // reaches 8, so the result is false.
            return predicate(state, state2, input) | predicate(state, state2, input2)
                 | predicate(state, state2, input3) | predicate(state, state2, input4)
                 | predicate(state, state2, input5) | predicate(state, state2, input6)
                 | predicate(state, state2, input7);
        }

        /// <summary>
        /// Eight inputs with two states. The caller evaluates the state arguments once, and all
        /// eight calls share them.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TState state,
                                                              TState2 state2,
                                                              Func<TState, TState2, TInput, bool> predicate)
        {
            // Trace with prefix "x" and length 2 as states, inputs "a", "b", "xy", "c", "d", "xz",
            // "e", "f" and (p, n, s) => s.StartsWith(p) && s.Length == n: calls three and six
            // match, so the result is true.
            return predicate(state, state2, input) | predicate(state, state2, input2)
                 | predicate(state, state2, input3) | predicate(state, state2, input4)
                 | predicate(state, state2, input5) | predicate(state, state2, input6)
                 | predicate(state, state2, input7) | predicate(state, state2, input8);
        }

        /// <summary>
        /// Nine inputs with two states. A null predicate throws NullReferenceException on its first
        /// invocation.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TState state,
                                                              TState2 state2,
                                                              Func<TState, TState2, TInput, bool> predicate)
        {
            // Trace with modulus 10, remainder 0, inputs 1 to 9 and (m, r, x) => x % m == r: none
            // is a multiple of 10, so the result is false.
            return predicate(state, state2, input) | predicate(state, state2, input2)
                 | predicate(state, state2, input3) | predicate(state, state2, input4)
                 | predicate(state, state2, input5) | predicate(state, state2, input6)
                 | predicate(state, state2, input7) | predicate(state, state2, input8)
                 | predicate(state, state2, input9);
        }

        /// <summary>
        /// Ten inputs with two states. The result starts from the first call's value and is or-ed
        /// with each later one, so it is settled as true once any operand is true, but evaluation
        /// still continues.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TInput input10,
                                                              TState state,
                                                              TState2 state2,
                                                              Func<TState, TState2, TInput, bool> predicate)
        {
            // Trace with modulus 10, remainder 0 and inputs 1 to 10: only input10 matches, and the
            // result is true.
            return predicate(state, state2, input) | predicate(state, state2, input2)
                 | predicate(state, state2, input3) | predicate(state, state2, input4)
                 | predicate(state, state2, input5) | predicate(state, state2, input6)
                 | predicate(state, state2, input7) | predicate(state, state2, input8)
                 | predicate(state, state2, input9) | predicate(state, state2, input10);
        }

        /// <summary>
        /// Eleven inputs with two states. Reassigning a state parameter in the predicate does not
        /// carry over; each call receives the method's original states.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TInput input10,
                                                              TInput input11,
                                                              TState state,
                                                              TState2 state2,
                                                              Func<TState, TState2, TInput, bool> predicate)
        {
            // Trace with bounds -5 and -1, inputs 0 to 10 and an inclusive range check: no input
            // is negative, so the result is false.
            return predicate(state, state2, input) | predicate(state, state2, input2)
                 | predicate(state, state2, input3) | predicate(state, state2, input4)
                 | predicate(state, state2, input5) | predicate(state, state2, input6)
                 | predicate(state, state2, input7) | predicate(state, state2, input8)
                 | predicate(state, state2, input9) | predicate(state, state2, input10)
                 | predicate(state, state2, input11);
        }

        /// <summary>
        /// Twelve inputs with two states. Null states and inputs are forwarded unchecked to the
        /// predicate.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TInput input10,
                                                              TInput input11,
                                                              TInput input12,
                                                              TState state,
                                                              TState2 state2,
                                                              Func<TState, TState2, TInput, bool> predicate)
        {
            // Trace with a HashSet<int> holding 7 and 12 as state, a List<int> log as state2,
            // inputs 1 to 12, and a predicate that logs x and then tests membership: the log holds
            // all twelve values and the result is true.
            return predicate(state, state2, input) | predicate(state, state2, input2)
                 | predicate(state, state2, input3) | predicate(state, state2, input4)
                 | predicate(state, state2, input5) | predicate(state, state2, input6)
                 | predicate(state, state2, input7) | predicate(state, state2, input8)
                 | predicate(state, state2, input9) | predicate(state, state2, input10)
                 | predicate(state, state2, input11) | predicate(state, state2, input12);
        }

        /// <summary>
        /// Thirteen inputs with two states. The predicate must return bool synchronously; an async
        /// lambda cannot convert to this delegate type.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TInput input10,
                                                              TInput input11,
                                                              TInput input12,
                                                              TInput input13,
                                                              TState state,
                                                              TState2 state2,
                                                              Func<TState, TState2, TInput, bool> predicate)
        {
            // Trace with step 13, start 0, inputs 1 to 13 and (s, st, x) => (x - st) % s == 0:
            // only input13 matches, so the result is true.
            return predicate(state, state2, input) | predicate(state, state2, input2)
                 | predicate(state, state2, input3) | predicate(state, state2, input4)
                 | predicate(state, state2, input5) | predicate(state, state2, input6)
                 | predicate(state, state2, input7) | predicate(state, state2, input8)
                 | predicate(state, state2, input9) | predicate(state, state2, input10)
                 | predicate(state, state2, input11) | predicate(state, state2, input12)
                 | predicate(state, state2, input13);
        }

        /// <summary>
        /// Fourteen inputs with two states. The cost is always fourteen predicate calls, whether or
        /// not a match comes early.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TInput input10,
                                                              TInput input11,
                                                              TInput input12,
                                                              TInput input13,
                                                              TInput input14,
                                                              TState state,
                                                              TState2 state2,
                                                              Func<TState, TState2, TInput, bool> predicate)
        {
            // Trace with bounds 20 and 30 and inputs 1 to 14: none lies in the range, so the
            // result is false after fourteen calls.
            return predicate(state, state2, input) | predicate(state, state2, input2)
                 | predicate(state, state2, input3) | predicate(state, state2, input4)
                 | predicate(state, state2, input5) | predicate(state, state2, input6)
                 | predicate(state, state2, input7) | predicate(state, state2, input8)
                 | predicate(state, state2, input9) | predicate(state, state2, input10)
                 | predicate(state, state2, input11) | predicate(state, state2, input12)
                 | predicate(state, state2, input13) | predicate(state, state2, input14);
        }

        /// <summary>
        /// Fifteen inputs with two states. Struct inputs reach the predicate as copies, so changes
        /// to them inside it do not reach the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TInput input10,
                                                              TInput input11,
                                                              TInput input12,
                                                              TInput input13,
                                                              TInput input14,
                                                              TInput input15,
                                                              TState state,
                                                              TState2 state2,
                                                              Func<TState, TState2, TInput, bool> predicate)
        {
            // Trace with modulus 5, remainder 4 and inputs 1 to 15: the calls on 4, 9 and 14
            // match, so the result is true.
            return predicate(state, state2, input) | predicate(state, state2, input2)
                 | predicate(state, state2, input3) | predicate(state, state2, input4)
                 | predicate(state, state2, input5) | predicate(state, state2, input6)
                 | predicate(state, state2, input7) | predicate(state, state2, input8)
                 | predicate(state, state2, input9) | predicate(state, state2, input10)
                 | predicate(state, state2, input11) | predicate(state, state2, input12)
                 | predicate(state, state2, input13) | predicate(state, state2, input14)
                 | predicate(state, state2, input15);
        }

        /// <summary>
        /// Sixteen inputs with two states, the widest form in this family. Seventeen inputs with a
        /// three-parameter predicate match no overload.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TInput input10,
                                                              TInput input11,
                                                              TInput input12,
                                                              TInput input13,
                                                              TInput input14,
                                                              TInput input15,
                                                              TInput input16,
                                                              TState state,
                                                              TState2 state2,
                                                              Func<TState, TState2, TInput, bool> predicate)
        {
            // Trace with bounds 17 and 32 and inputs 1 to 16: none lies in range, so the result is
            // false.
            return predicate(state, state2, input) | predicate(state, state2, input2)
                 | predicate(state, state2, input3) | predicate(state, state2, input4)
                 | predicate(state, state2, input5) | predicate(state, state2, input6)
                 | predicate(state, state2, input7) | predicate(state, state2, input8)
                 | predicate(state, state2, input9) | predicate(state, state2, input10)
                 | predicate(state, state2, input11) | predicate(state, state2, input12)
                 | predicate(state, state2, input13) | predicate(state, state2, input14)
                 | predicate(state, state2, input15) | predicate(state, state2, input16);
        }

        /// <summary>
        /// Zero-input form with three states, returning false. Three values before a four-parameter
        /// lambda resolve here, and none of them is used.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Obsolete(UsingEmptySequenceIsMeaninglessMessage)]
        public static bool Any_NonShortCircuit<TState, TState2, TState3>(TState state,
                                                      TState2 state2,
                                                      TState3 state3,
                                                      Func<TState, TState2, TState3, object, bool> predicate)
        {
            // The result is fixed; neither the predicate nor the states play any part in it.
            return false;
        }

        /// <summary>
        /// One input with three states, returning predicate(state, state2, state3, input). The
        /// three states keep their method order in front of the input.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2, TState3>(TInput input,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              Func<TState, TState2, TState3, TInput, bool> predicate)
        {
            // Trace with bounds 1 and 10, exclusion 5 as state3, input 5, and a predicate that
            // tests the range and x != excluded: the result is false.
            return predicate(state, state2, state3, input);
        }

        /// <summary>
        /// Two inputs with three states. With a four-parameter lambda the three values before it
        /// are the states, and both predicate calls run.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2, TState3>(TInput input,
                                                              TInput input2,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              Func<TState, TState2, TState3, TInput, bool> predicate)
        {
            // Trace with the same states and inputs 5 and 6: the first call is false, the second
            // true, so false | true gives true.
            return predicate(state, state2, state3, input) | predicate(state, state2, state3, input2);
        }

        /// <summary>
        /// Three inputs with three states. Struct states are copied into each call, so the
        /// predicate cannot change them for later calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2, TState3>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              Func<TState, TState2, TState3, TInput, bool> predicate)
        {
            // Trace with modulus 3, remainder 1, minimum 5, inputs 1, 4, 7 and (m, r, min, x) => x
            // % m == r && x >= min: only 7 passes, so the result is true.
            return predicate(state, state2, state3, input) | predicate(state, state2, state3, input2)
                 | predicate(state, state2, state3, input3);
        }

        /// <summary>
        /// Four inputs with three states. The four generic types are inferred independently from
        /// their own arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2, TState3>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              Func<TState, TState2, TState3, TInput, bool> predicate)
        {
            // Trace with modulus 3, remainder 1, minimum 5 and inputs 1, 4, 2, 3: 1 and 4 have the
            // right remainder but fall below 5, so the result is false.
            return predicate(state, state2, state3, input) | predicate(state, state2, state3, input2)
                 | predicate(state, state2, state3, input3) | predicate(state, state2, state3, input4);
        }

        /// <summary>
        /// Five inputs with three states. An exception from the predicate ends the method with no
        /// result and leaves the later inputs unevaluated.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2, TState3>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              Func<TState, TState2, TState3, TInput, bool> predicate)
        {
            // Trace with a List<int> log, threshold 3 and factor 2, inputs 1 to 5, and a predicate
            // that logs x and returns x * factor > threshold: the log holds all five values, and
            // the result is true from input2 on.
            return predicate(state, state2, state3, input) | predicate(state, state2, state3, input2)
                 | predicate(state, state2, state3, input3) | predicate(state, state2, state3, input4)
                 | predicate(state, state2, state3, input5);
        }

        /// <summary>
        /// Six inputs with three states. Every call runs after a match too, so side effects on
        /// reference-type states happen for all six inputs.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2, TState3>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              Func<TState, TState2, TState3, TInput, bool> predicate)
        {
            // Trace with bounds 10 and 20, exclusion 15 and inputs 1 to 6: no input reaches 10, so
            // the result is false.
            return predicate(state, state2, state3, input) | predicate(state, state2, state3, input2)
                 | predicate(state, state2, state3, input3) | predicate(state, state2, state3, input4)
                 | predicate(state, state2, state3, input5) | predicate(state, state2, state3, input6);
        }

        /// <summary>
        /// Seven inputs with three states. When states and inputs share one type, the
        /// four-parameter lambda alone marks the last three values as states.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2, TState3>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              Func<TState, TState2, TState3, TInput, bool> predicate)
        {
            // Trace with bounds 5 and 7, exclusion 6 and inputs 1 to 7: 5 and 7 pass while 6 is
            // excluded, so the result is true.
            return predicate(state, state2, state3, input) | predicate(state, state2, state3, input2)
                 | predicate(state, state2, state3, input3) | predicate(state, state2, state3, input4)
                 | predicate(state, state2, state3, input5) | predicate(state, state2, state3, input6)
                 | predicate(state, state2, state3, input7);
        }

        /// <summary>
        /// Eight inputs with three states. The caller evaluates the state arguments once, and all
        /// eight calls share them.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2, TState3>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              Func<TState, TState2, TState3, TInput, bool> predicate)
        {
            // Trace with modulus 4, remainder 0, minimum 9 and inputs 1 to 8: 4 and 8 are
            // multiples of 4 but below 9, so the result is false.
            return predicate(state, state2, state3, input) | predicate(state, state2, state3, input2)
                 | predicate(state, state2, state3, input3) | predicate(state, state2, state3, input4)
                 | predicate(state, state2, state3, input5) | predicate(state, state2, state3, input6)
                 | predicate(state, state2, state3, input7) | predicate(state, state2, state3, input8);
        }

        /// <summary>
        /// Nine inputs with three states. A null predicate throws NullReferenceException at the
        /// first call.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2, TState3>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              Func<TState, TState2, TState3, TInput, bool> predicate)
        {
            // Trace with modulus 4, remainder 1, minimum 9 and inputs 1 to 9: only 9 passes both
            // tests, so the result is true.
            return predicate(state, state2, state3, input) | predicate(state, state2, state3, input2)
                 | predicate(state, state2, state3, input3) | predicate(state, state2, state3, input4)
                 | predicate(state, state2, state3, input5) | predicate(state, state2, state3, input6)
                 | predicate(state, state2, state3, input7) | predicate(state, state2, state3, input8)
                 | predicate(state, state2, state3, input9);
        }

        /// <summary>
        /// Ten inputs with three states. Once one operand is true the combined value stays true,
        /// yet all ten calls still run.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2, TState3>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TInput input10,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              Func<TState, TState2, TState3, TInput, bool> predicate)
        {
            // Trace with prefix "b", suffix "d" and length 3 as states, ten three-letter strings
            // of which only "bad" starts with b and ends with d, and a predicate that checks all
            // three: the result is true after ten calls.
            return predicate(state, state2, state3, input) | predicate(state, state2, state3, input2)
                 | predicate(state, state2, state3, input3) | predicate(state, state2, state3, input4)
                 | predicate(state, state2, state3, input5) | predicate(state, state2, state3, input6)
                 | predicate(state, state2, state3, input7) | predicate(state, state2, state3, input8)
                 | predicate(state, state2, state3, input9) | predicate(state, state2, state3, input10);
        }

        /// <summary>
        /// Eleven inputs with three states. Reassigning a state parameter in the predicate affects
        /// only that one call.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2, TState3>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TInput input10,
                                                              TInput input11,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              Func<TState, TState2, TState3, TInput, bool> predicate)
        {
            // Trace with bounds 12 and 20, exclusion 15 and inputs 1 to 11: none reaches 12, so
            // the result is false.
            return predicate(state, state2, state3, input) | predicate(state, state2, state3, input2)
                 | predicate(state, state2, state3, input3) | predicate(state, state2, state3, input4)
                 | predicate(state, state2, state3, input5) | predicate(state, state2, state3, input6)
                 | predicate(state, state2, state3, input7) | predicate(state, state2, state3, input8)
                 | predicate(state, state2, state3, input9) | predicate(state, state2, state3, input10)
                 | predicate(state, state2, state3, input11);
        }

        /// <summary>
        /// Twelve inputs with three states. Null inputs and states pass through unchecked to the
        /// predicate.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2, TState3>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TInput input10,
                                                              TInput input11,
                                                              TInput input12,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              Func<TState, TState2, TState3, TInput, bool> predicate)
        {
            // Trace with a HashSet<int> holding 2 and 11, a List<int> log and minimum 10 as
            // states, inputs 1 to 12, and a predicate that logs x and then tests membership and x
            // >= min: 11 passes, the log holds twelve values, and the result is true.
            return predicate(state, state2, state3, input) | predicate(state, state2, state3, input2)
                 | predicate(state, state2, state3, input3) | predicate(state, state2, state3, input4)
                 | predicate(state, state2, state3, input5) | predicate(state, state2, state3, input6)
                 | predicate(state, state2, state3, input7) | predicate(state, state2, state3, input8)
                 | predicate(state, state2, state3, input9) | predicate(state, state2, state3, input10)
                 | predicate(state, state2, state3, input11) | predicate(state, state2, state3, input12);
        }

        /// <summary>
        /// Thirteen inputs with three states. Only a predicate that returns bool directly fits;
        /// asynchronous predicates cannot be passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2, TState3>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TInput input10,
                                                              TInput input11,
                                                              TInput input12,
                                                              TInput input13,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              Func<TState, TState2, TState3, TInput, bool> predicate)
        {
            // Trace with modulus 13, remainder 0, minimum 1 and inputs 1 to 13: only 13 passes, so
            // the result is true.
            return predicate(state, state2, state3, input) | predicate(state, state2, state3, input2)
                 | predicate(state, state2, state3, input3) | predicate(state, state2, state3, input4)
                 | predicate(state, state2, state3, input5) | predicate(state, state2, state3, input6)
                 | predicate(state, state2, state3, input7) | predicate(state, state2, state3, input8)
                 | predicate(state, state2, state3, input9) | predicate(state, state2, state3, input10)
                 | predicate(state, state2, state3, input11) | predicate(state, state2, state3, input12)
                 | predicate(state, state2, state3, input13);
        }

        /// <summary>
        /// Fourteen inputs with three states. The cost is always fourteen predicate calls, even
        /// when an early input matches.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2, TState3>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TInput input10,
                                                              TInput input11,
                                                              TInput input12,
                                                              TInput input13,
                                                              TInput input14,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              Func<TState, TState2, TState3, TInput, bool> predicate)
        {
            // Trace with bounds 15 and 20, exclusion 16 and inputs 1 to 14: no input reaches 15,
            // so the result is false.
            return predicate(state, state2, state3, input) | predicate(state, state2, state3, input2)
                 | predicate(state, state2, state3, input3) | predicate(state, state2, state3, input4)
                 | predicate(state, state2, state3, input5) | predicate(state, state2, state3, input6)
                 | predicate(state, state2, state3, input7) | predicate(state, state2, state3, input8)
                 | predicate(state, state2, state3, input9) | predicate(state, state2, state3, input10)
                 | predicate(state, state2, state3, input11) | predicate(state, state2, state3, input12)
                 | predicate(state, state2, state3, input13) | predicate(state, state2, state3, input14);
        }

        /// <summary>
        /// Fifteen inputs with three states. Struct inputs arrive as copies, so changes made inside
        /// the predicate stay local to that call.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2, TState3>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TInput input10,
                                                              TInput input11,
                                                              TInput input12,
                                                              TInput input13,
                                                              TInput input14,
                                                              TInput input15,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              Func<TState, TState2, TState3, TInput, bool> predicate)
        {
            // Trace with bounds 14 and 15, exclusion 14 and inputs 1 to 15: 14 is excluded and 15
            // passes, so the result is true.
            return predicate(state, state2, state3, input) | predicate(state, state2, state3, input2)
                 | predicate(state, state2, state3, input3) | predicate(state, state2, state3, input4)
                 | predicate(state, state2, state3, input5) | predicate(state, state2, state3, input6)
                 | predicate(state, state2, state3, input7) | predicate(state, state2, state3, input8)
                 | predicate(state, state2, state3, input9) | predicate(state, state2, state3, input10)
                 | predicate(state, state2, state3, input11) | predicate(state, state2, state3, input12)
                 | predicate(state, state2, state3, input13) | predicate(state, state2, state3, input14)
                 | predicate(state, state2, state3, input15);
        }

        /// <summary>
        /// Sixteen inputs with three states, the widest form in this family. No overload takes
        /// seventeen inputs with a four-parameter predicate.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2, TState3>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TInput input10,
                                                              TInput input11,
                                                              TInput input12,
                                                              TInput input13,
                                                              TInput input14,
                                                              TInput input15,
                                                              TInput input16,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              Func<TState, TState2, TState3, TInput, bool> predicate)
        {
            // Trace with modulus 17, remainder 0, minimum 1 and inputs 1 to 16: none is a multiple
            // of 17, so the result is false.
            return predicate(state, state2, state3, input) | predicate(state, state2, state3, input2)
                 | predicate(state, state2, state3, input3) | predicate(state, state2, state3, input4)
                 | predicate(state, state2, state3, input5) | predicate(state, state2, state3, input6)
                 | predicate(state, state2, state3, input7) | predicate(state, state2, state3, input8)
                 | predicate(state, state2, state3, input9) | predicate(state, state2, state3, input10)
                 | predicate(state, state2, state3, input11) | predicate(state, state2, state3, input12)
                 | predicate(state, state2, state3, input13) | predicate(state, state2, state3, input14)
                 | predicate(state, state2, state3, input15) | predicate(state, state2, state3, input16);
        }
        
        /// <summary>
        /// Zero-input form with four states, returning false. Four values before a five-parameter
        /// lambda resolve here, and none of them is used.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Obsolete(UsingEmptySequenceIsMeaninglessMessage)]
        public static bool Any_NonShortCircuit<TState, TState2, TState3, TState4>(TState state,
                                                      TState2 state2,
                                                      TState3 state3,
                                                      TState4 state4,
                                                      Func<TState, TState2, TState3, TState4, object, bool> predicate)
        {
            // The predicate is never called, so the states cannot influence this result.
            return false;
        }

        /// <summary>
        /// One input with four states, returning predicate(state, state2, state3, state4, input).
        /// Four is the most states any form takes.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2, TState3, TState4>(TInput input,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              TState4 state4,
                                                              Func<TState, TState2, TState3, TState4, TInput, bool> predicate)
        {
            // Trace with bounds 1 and 10, modulus 2, remainder 0, input 4, and a predicate that
            // tests range and parity: the result is true.
            return predicate(state, state2, state3, state4, input);
        }

        /// <summary>
        /// Two inputs with four states. Both calls run, and the five-parameter lambda marks the
        /// four values before it as states.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2, TState3, TState4>(TInput input,
                                                              TInput input2,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              TState4 state4,
                                                              Func<TState, TState2, TState3, TState4, TInput, bool> predicate)
        {
            // Trace with the same states and inputs 3 and 12: 3 is odd and 12 lies outside 1..10,
            // so both calls are false and the result is false.
            return predicate(state, state2, state3, state4, input)
                 | predicate(state, state2, state3, state4, input2);
        }

        /// <summary>
        /// Three inputs with four states. Struct states are copied into each call, so none of the
        /// three calls can change them for another.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2, TState3, TState4>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              TState4 state4,
                                                              Func<TState, TState2, TState3, TState4, TInput, bool> predicate)
        {
            // Trace with bounds 1 and 10, modulus 2, remainder 0 and inputs 3, 11, 8: only 8
            // passes, so the result is true.
            return predicate(state, state2, state3, state4, input)
                 | predicate(state, state2, state3, state4, input2)
                 | predicate(state, state2, state3, state4, input3);
        }

        /// <summary>
        /// Four inputs with four states. All five generic types are inferred from their own
        /// arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2, TState3, TState4>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              TState4 state4,
                                                              Func<TState, TState2, TState3, TState4, TInput, bool> predicate)
        {
            // Trace with bounds 1 and 10, modulus 5, remainder 0 and inputs 1, 2, 3, 4: none is a
            // multiple of 5, so the result is false.
            return predicate(state, state2, state3, state4, input)
                 | predicate(state, state2, state3, state4, input2)
                 | predicate(state, state2, state3, state4, input3)
                 | predicate(state, state2, state3, state4, input4);
        }

        /// <summary>
        /// Five inputs with four states. An exception from the predicate ends the method without a
        /// result and skips the remaining inputs.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2, TState3, TState4>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              TState4 state4,
                                                              Func<TState, TState2, TState3, TState4, TInput, bool> predicate)
        {
            // Trace with bounds 1 and 10, modulus 5, remainder 0 and inputs 1 to 5: input5 passes,
            // so the result is true.
            return predicate(state, state2, state3, state4, input)
                 | predicate(state, state2, state3, state4, input2)
                 | predicate(state, state2, state3, state4, input3)
                 | predicate(state, state2, state3, state4, input4)
                 | predicate(state, state2, state3, state4, input5);
        }

        /// <summary>
        /// Six inputs with four states. All six predicate calls run even after a match, so logging
        /// through a state records every input.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2, TState3, TState4>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              TState4 state4,
                                                              Func<TState, TState2, TState3, TState4, TInput, bool> predicate)
        {
            // Trace with a List<int> log, bounds 7 and 9, and a HashSet<int> holding 8 as state4,
            // inputs 1 to 6, and a predicate that logs x and then tests range and membership: the
            // log holds six values and the result is false.
            return predicate(state, state2, state3, state4, input)
                 | predicate(state, state2, state3, state4, input2)
                 | predicate(state, state2, state3, state4, input3)
                 | predicate(state, state2, state3, state4, input4)
                 | predicate(state, state2, state3, state4, input5)
                 | predicate(state, state2, state3, state4, input6);
        }

        /// <summary>
        /// Seven inputs with four states. With states and inputs of one type, the five-parameter
        /// lambda alone marks the last four values as states.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2, TState3, TState4>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              TState4 state4,
                                                              Func<TState, TState2, TState3, TState4, TInput, bool> predicate)
        {
            // Trace with bounds 1 and 10, modulus 7, remainder 0 and inputs 1 to 7: only 7 passes,
            // so the result is true.
            return predicate(state, state2, state3, state4, input)
                 | predicate(state, state2, state3, state4, input2)
                 | predicate(state, state2, state3, state4, input3)
                 | predicate(state, state2, state3, state4, input4)
                 | predicate(state, state2, state3, state4, input5)
                 | predicate(state, state2, state3, state4, input6)
                 | predicate(state, state2, state3, state4, input7);
        }

        /// <summary>
        /// Eight inputs with four states. The caller evaluates the state arguments once, and all
        /// eight calls share them.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2, TState3, TState4>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              TState4 state4,
                                                              Func<TState, TState2, TState3, TState4, TInput, bool> predicate)
        {
            // Trace with bounds 9 and 20, modulus 2, remainder 0 and inputs 1 to 8: none reaches
            // 9, so the result is false.
            return predicate(state, state2, state3, state4, input)
                 | predicate(state, state2, state3, state4, input2)
                 | predicate(state, state2, state3, state4, input3)
                 | predicate(state, state2, state3, state4, input4)
                 | predicate(state, state2, state3, state4, input5)
                 | predicate(state, state2, state3, state4, input6)
                 | predicate(state, state2, state3, state4, input7)
                 | predicate(state, state2, state3, state4, input8);
        }

        /// <summary>
        /// Nine inputs with four states. A null predicate throws NullReferenceException at the
        /// first call, before any input is tested.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2, TState3, TState4>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              TState4 state4,
                                                              Func<TState, TState2, TState3, TState4, TInput, bool> predicate)
        {
            // Trace with bounds 9 and 20, modulus 3, remainder 0 and inputs 1 to 9: 9 is in range
            // and divisible by 3, so the result is true.
            return predicate(state, state2, state3, state4, input)
                 | predicate(state, state2, state3, state4, input2)
                 | predicate(state, state2, state3, state4, input3)
                 | predicate(state, state2, state3, state4, input4)
                 | predicate(state, state2, state3, state4, input5)
                 | predicate(state, state2, state3, state4, input6)
                 | predicate(state, state2, state3, state4, input7)
                 | predicate(state, state2, state3, state4, input8)
                 | predicate(state, state2, state3, state4, input9);
        }

        /// <summary>
        /// Ten inputs with four states. The combined value can only turn from false to true, and
        /// all ten calls run either way.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2, TState3, TState4>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TInput input10,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              TState4 state4,
                                                              Func<TState, TState2, TState3, TState4, TInput, bool> predicate)
        {
            // Trace with bounds 11 and 20, modulus 1, remainder 0 and inputs 1 to 10: nothing
            // reaches 11, so the result is false.
            return predicate(state, state2, state3, state4, input)
                 | predicate(state, state2, state3, state4, input2)
                 | predicate(state, state2, state3, state4, input3)
                 | predicate(state, state2, state3, state4, input4)
                 | predicate(state, state2, state3, state4, input5)
                 | predicate(state, state2, state3, state4, input6)
                 | predicate(state, state2, state3, state4, input7)
                 | predicate(state, state2, state3, state4, input8)
                 | predicate(state, state2, state3, state4, input9)
                 | predicate(state, state2, state3, state4, input10);
        }

        /// <summary>
        /// Eleven inputs with four states. Reassigning a state parameter in the predicate does not
        /// carry over to later calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2, TState3, TState4>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TInput input10,
                                                              TInput input11,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              TState4 state4,
                                                              Func<TState, TState2, TState3, TState4, TInput, bool> predicate)
        {
            // Trace with bounds 11 and 20, modulus 11, remainder 0 and inputs 1 to 11: only 11
            // passes, so the result is true.
            return predicate(state, state2, state3, state4, input)
                 | predicate(state, state2, state3, state4, input2)
                 | predicate(state, state2, state3, state4, input3)
                 | predicate(state, state2, state3, state4, input4)
                 | predicate(state, state2, state3, state4, input5)
                 | predicate(state, state2, state3, state4, input6)
                 | predicate(state, state2, state3, state4, input7)
                 | predicate(state, state2, state3, state4, input8)
                 | predicate(state, state2, state3, state4, input9)
                 | predicate(state, state2, state3, state4, input10)
                 | predicate(state, state2, state3, state4, input11);
        }

        /// <summary>
        /// Twelve inputs with four states. Null states and inputs are forwarded unchecked, and the
        /// predicate decides how to treat them.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2, TState3, TState4>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TInput input10,
                                                              TInput input11,
                                                              TInput input12,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              TState4 state4,
                                                              Func<TState, TState2, TState3, TState4, TInput, bool> predicate)
        {
            // Trace with bounds 1 and 12, modulus 13, remainder 0 and inputs 1 to 12: none is a
            // multiple of 13, so the result is false.
            return predicate(state, state2, state3, state4, input)
                 | predicate(state, state2, state3, state4, input2)
                 | predicate(state, state2, state3, state4, input3)
                 | predicate(state, state2, state3, state4, input4)
                 | predicate(state, state2, state3, state4, input5)
                 | predicate(state, state2, state3, state4, input6)
                 | predicate(state, state2, state3, state4, input7)
                 | predicate(state, state2, state3, state4, input8)
                 | predicate(state, state2, state3, state4, input9)
                 | predicate(state, state2, state3, state4, input10)
                 | predicate(state, state2, state3, state4, input11)
                 | predicate(state, state2, state3, state4, input12);
        }

        /// <summary>
        /// Thirteen inputs with four states. Only a synchronous bool-returning predicate fits this
        /// delegate type.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2, TState3, TState4>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TInput input10,
                                                              TInput input11,
                                                              TInput input12,
                                                              TInput input13,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              TState4 state4,
                                                              Func<TState, TState2, TState3, TState4, TInput, bool> predicate)
        {
            // Trace with bounds 1 and 13, modulus 13, remainder 0 and inputs 1 to 13: only 13
            // passes, so the result is true.
            return predicate(state, state2, state3, state4, input)
                 | predicate(state, state2, state3, state4, input2)
                 | predicate(state, state2, state3, state4, input3)
                 | predicate(state, state2, state3, state4, input4)
                 | predicate(state, state2, state3, state4, input5)
                 | predicate(state, state2, state3, state4, input6)
                 | predicate(state, state2, state3, state4, input7)
                 | predicate(state, state2, state3, state4, input8)
                 | predicate(state, state2, state3, state4, input9)
                 | predicate(state, state2, state3, state4, input10)
                 | predicate(state, state2, state3, state4, input11)
                 | predicate(state, state2, state3, state4, input12)
                 | predicate(state, state2, state3, state4, input13);
        }

        /// <summary>
        /// Fourteen inputs with four states. The cost is always fourteen predicate calls, however
        /// early a match appears.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2, TState3, TState4>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TInput input10,
                                                              TInput input11,
                                                              TInput input12,
                                                              TInput input13,
                                                              TInput input14,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              TState4 state4,
                                                              Func<TState, TState2, TState3, TState4, TInput, bool> predicate)
        {
            // Trace with bounds 15 and 30, modulus 1, remainder 0 and inputs 1 to 14: none reaches
            // 15, so the result is false.
            return predicate(state, state2, state3, state4, input)
                 | predicate(state, state2, state3, state4, input2)
                 | predicate(state, state2, state3, state4, input3)
                 | predicate(state, state2, state3, state4, input4)
                 | predicate(state, state2, state3, state4, input5)
                 | predicate(state, state2, state3, state4, input6)
                 | predicate(state, state2, state3, state4, input7)
                 | predicate(state, state2, state3, state4, input8)
                 | predicate(state, state2, state3, state4, input9)
                 | predicate(state, state2, state3, state4, input10)
                 | predicate(state, state2, state3, state4, input11)
                 | predicate(state, state2, state3, state4, input12)
                 | predicate(state, state2, state3, state4, input13)
                 | predicate(state, state2, state3, state4, input14);
        }

        /// <summary>
        /// Fifteen inputs with four states. Struct inputs reach the predicate as copies, so the
        /// caller's values cannot be changed through it.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2, TState3, TState4>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TInput input10,
                                                              TInput input11,
                                                              TInput input12,
                                                              TInput input13,
                                                              TInput input14,
                                                              TInput input15,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              TState4 state4,
                                                              Func<TState, TState2, TState3, TState4, TInput, bool> predicate)
        {
            // Trace with bounds 15 and 30, modulus 5, remainder 0 and inputs 1 to 15: 5 and 10 are
            // multiples but out of range, and only 15 passes, so the result is true.
            return predicate(state, state2, state3, state4, input)
                 | predicate(state, state2, state3, state4, input2)
                 | predicate(state, state2, state3, state4, input3)
                 | predicate(state, state2, state3, state4, input4)
                 | predicate(state, state2, state3, state4, input5)
                 | predicate(state, state2, state3, state4, input6)
                 | predicate(state, state2, state3, state4, input7)
                 | predicate(state, state2, state3, state4, input8)
                 | predicate(state, state2, state3, state4, input9)
                 | predicate(state, state2, state3, state4, input10)
                 | predicate(state, state2, state3, state4, input11)
                 | predicate(state, state2, state3, state4, input12)
                 | predicate(state, state2, state3, state4, input13)
                 | predicate(state, state2, state3, state4, input14)
                 | predicate(state, state2, state3, state4, input15);
        }

        /// <summary>
        /// Sixteen inputs with four states, the widest Any_NonShortCircuit form. Sixteen inputs and
        /// four states are the upper limits in both families.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Any_NonShortCircuit<TInput, TState, TState2, TState3, TState4>(TInput input,
                                                              TInput input2,
                                                              TInput input3,
                                                              TInput input4,
                                                              TInput input5,
                                                              TInput input6,
                                                              TInput input7,
                                                              TInput input8,
                                                              TInput input9,
                                                              TInput input10,
                                                              TInput input11,
                                                              TInput input12,
                                                              TInput input13,
                                                              TInput input14,
                                                              TInput input15,
                                                              TInput input16,
                                                              TState state,
                                                              TState2 state2,
                                                              TState3 state3,
                                                              TState4 state4,
                                                              Func<TState, TState2, TState3, TState4, TInput, bool> predicate)
        {
            // Trace with bounds 1 and 16, modulus 17, remainder 0 and inputs 1 to 16: none is a
            // multiple of 17, so the result is false after sixteen calls.
            return predicate(state, state2, state3, state4, input)
                 | predicate(state, state2, state3, state4, input2)
                 | predicate(state, state2, state3, state4, input3)
                 | predicate(state, state2, state3, state4, input4)
                 | predicate(state, state2, state3, state4, input5)
                 | predicate(state, state2, state3, state4, input6)
                 | predicate(state, state2, state3, state4, input7)
                 | predicate(state, state2, state3, state4, input8)
                 | predicate(state, state2, state3, state4, input9)
                 | predicate(state, state2, state3, state4, input10)
                 | predicate(state, state2, state3, state4, input11)
                 | predicate(state, state2, state3, state4, input12)
                 | predicate(state, state2, state3, state4, input13)
                 | predicate(state, state2, state3, state4, input14)
                 | predicate(state, state2, state3, state4, input15)
                 | predicate(state, state2, state3, state4, input16);
        }

        #endregion
    }
}
