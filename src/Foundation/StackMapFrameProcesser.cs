/*
 * Builds the StackMapTable attribute for one method's Code attribute by simulating verification
 * types over its opcode list. DetermineStackMapFrameEntriesAndUpdate sets ClassEditor, clears
 * Entries, runs CodeFlowAnalysis and writes Entries back as the attribute. CodeFlowAnalysis
 * collects branch targets, exception handler data and backward targets. It repeats non-committing
 * passes until the states saved for backward targets stop changing, then runs one committing pass
 * that emits a full frame per target. Each pass carries a locals list and a stack list through
 * SimulateOpcodeEffect and joins states at targets with MergeTypeStates. The analysis also adds
 * labels to opcodes, can redirect goto destinations, and may add class constants to the pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    /// <summary>
    /// Each instance is bound to one Code attribute through Parent at construction. ClassEditor has
    /// a private setter and is assigned only in DetermineStackMapFrameEntriesAndUpdate, so the
    /// members that read it (initial locals, constant lookups, the supertype resolver) depend on
    /// that call having run first.
    /// </summary>
    public class StackMapFrameProcesser
    {
        /// <summary>
        /// Frames appear here in the order AddEntry is called, which during the commit pass is the
        /// order of the opcodes. SaveStackMapFrameTable passes this list to
        /// CreateStackMapTableAttribute, so replacing it through the setter changes what is
        /// written.
        /// </summary>
        public List< StackMapFrameEntry >    Entries { get; set; } = new List< StackMapFrameEntry >();

        /// <summary>
        /// Only stores the Code attribute; no analysis happens until
        /// DetermineStackMapFrameEntriesAndUpdate is called.
        /// </summary>
        public StackMapFrameProcesser( CodeAttributeInfo parent )
        {
            Parent = parent;
        }

        /// <summary>
        /// Runs full control-flow analysis to generate correct StackMapTable entries.
        /// Assumes MethodEditor.ComputeMaxStack() and ComputeMaxLocals() have already
        /// been called to set Parent.MaxStack and Parent.MaxLocals.
        /// </summary>
        public void DetermineStackMapFrameEntriesAndUpdate( MethodEditor me )
        {
            // ClassEditor must be set before the analysis, because the initial 'this' type,
            // constant pool lookups and the common-supertype resolver are all read through it.
            ClassEditor = me.Parent;
            // Without the clear, a second call on the same instance would append a second set of
            // frames to those left by the first.
            ClearEntries();
            // Besides filling Entries, the analysis writes synthetic labels onto Parent's opcodes
            // and may overwrite goto destinations, so these changes persist in the method after
            // this call.
            CodeFlowAnalysis( me );
            // When the analysis produced no frames, SaveStackMapFrameTable does nothing and any
            // StackMapTable already on Parent stays.
            SaveStackMapFrameTable();
        }

        /// <summary>
        /// Performs forward code flow analysis over the opcode sequence to determine
        /// verification types at every branch target, then populates Entries.
        /// Tracks the operand stack and local variables through each instruction
        /// using simplified JVMS verification type rules.
        /// </summary>
        public void CodeFlowAnalysis( MethodEditor me )
        {
            // Collecting the targets has a side effect: opcodes that follow an unconditional
            // terminator and carry no label get a synthetic label, which is then part of this set.
            HashSet< string > branchTargets = CollectBranchTargetLabels();

            // With no branch destination, no handler and no code after a terminator, the method
            // needs no frame at all.
            if ( branchTargets.Count == 0 )
            {
                // Entries is left untouched here; when called from
                // DetermineStackMapFrameEntriesAndUpdate it is already empty, so no attribute is
                // written.
                return;
            }

            // Build a map from handler label -> caught exception class name (internal format)
            // Used to create Stack entries for exception handler frames
            var  handlerExceptionMap = CollectExceptionHandlerMap();

            // Build a map from handler label -> local slot type constraints for handlers that
            // end in areturn: the slot loaded right before the areturn is given the method's
            // declared return type.
            var handlerReturnConstraints = new Dictionary< string, Dictionary< int, AbstractType > >();

            // Several exception table rows can name the same handler; the ContainsKey test below
            // computes its constraints only for the first such row.
            foreach ( ExceptionTableEntry ete in Parent.ExceptionTable )
            {
                // Rows without a handler label have nothing to constrain and are skipped.
                if ( ! string.IsNullOrEmpty( ete.HandlerLabel ) && ! handlerReturnConstraints.ContainsKey( ete.HandlerLabel ) )
                {
                    // An empty dictionary is stored for void methods or handlers without an aload
                    // before their first areturn; it then narrows nothing.
                    handlerReturnConstraints[ ete.HandlerLabel ] = CollectHandlerReturnConstraints( ete.HandlerLabel, me );
                }
            }

            // Build map of labels that start exception try ranges
            var handlerStartMap = CollectHandlerStartMap();

            // Build map of labels where exception coverage ends
            var handlerEndMap = CollectHandlerEndMap();

            // ---------------------------------------------------------------
            // Backward-branch pass.
            //
            // Targets that appear as destinations of any backward branch
            // (instruction index <= current) are not framed from the state seen
            // when the branch is first reached. Instead, preparatory passes are
            // repeated until the states captured for those targets stop changing,
            // and the final pass uses the converged states.
            // ---------------------------------------------------------------
            var backwardTargetLabels = ComputeBackwardTargetLabels( branchTargets );

            // Persists across the iterative backward-target stabilization loop.
            var savedStates = new Dictionary< string, ( List< AbstractType > locals, List< AbstractType > stack ) >();

            // With no backward target, every branch into a target is simulated before the target
            // itself is reached, so one committing pass already sees all incoming states.
            if ( backwardTargetLabels.Count > 0 )
            {
                // The cap grows with the number of targets but never falls below 64; for example,
                // 10 targets give 64 passes and 30 targets give 120.
                int maxPasses = Math.Max( 64, branchTargets.Count * 4 );
                for ( int pass = 0; pass < maxPasses; pass++ )
                {
                    // The snapshot copies the lists, so the comparison after the pass sees the old
                    // values even though the pass replaces or merges entries in savedStates.
                    var before = SnapshotStates( savedStates, backwardTargetLabels );
                    // A preparatory pass captures and merges branch states but builds no entries,
                    // because commit is false.
                    RunCodeFlowPass( me, branchTargets, handlerExceptionMap, handlerReturnConstraints,
                                     handlerStartMap, handlerEndMap, savedStates,
                                     backwardTargetLabels, false );
                    // Only backward-target states survive to the next pass. Forward-target states
                    // are dropped so that each pass captures them afresh, while backward-target
                    // states are merged with whatever the next pass captures and so can only
                    // widen.
                    var captured = new Dictionary< string, ( List< AbstractType >, List< AbstractType > ) >();
                    foreach ( string lbl in backwardTargetLabels )
                    {
                        if ( savedStates.TryGetValue( lbl, out var state ) )
                        {
                            captured[ lbl ] = state;
                        }
                    }
                    // The next pass starts with the filtered dictionary, so the first time it
                    // reaches a backward target it already has the state that loops back to it.
                    savedStates = captured;

                    // On the first pass the snapshot is empty, so this test fails and at least two
                    // preparatory passes run. If the states never settle, the loop stops at
                    // maxPasses and the commit pass uses the last states.
                    if ( BackwardStatesConverged( before, savedStates, backwardTargetLabels ) )
                    {
                        // Leaving early keeps savedStates as the converged backward states, which
                        // are exactly what the commit pass merges with the fallthrough at each
                        // backward target.
                        break;
                    }
                }
            }

            // Commit pass: rewrites dead-code branches using the converged
            // states and generates StackMapTable entries.
            RunCodeFlowPass( me, branchTargets, handlerExceptionMap, handlerReturnConstraints,
                             handlerStartMap, handlerEndMap, savedStates,
                             backwardTargetLabels, true );
        }

        /// <summary>
        /// Returns the set of branch-target labels that appear as the destination of at
        /// least one branch instruction positioned at or after them in the opcode sequence
        /// (i.e., a backward branch, including self-loops).
        /// </summary>
        private HashSet< string > ComputeBackwardTargetLabels( HashSet< string > branchTargets )
        {
            // The property is read once; when Parent.Opcodes is null it returns a new empty list,
            // and the loops below then do nothing.
            List< Opcode > opcodes = Opcodes;

            // Maps each label to the index of the opcode carrying it, so branch direction can be
            // decided by comparing positions.
            var labelToIdx = new Dictionary< string, int >();

            for ( int i = 0; i < opcodes.Count; i++ )
            {
                foreach ( string lbl in opcodes[ i ].Labels )
                {
                    // If the same label is found on two opcodes, the first position is kept.
                    if ( ! labelToIdx.ContainsKey( lbl ) )
                    {
                        labelToIdx[ lbl ] = i;
                    }
                }
            }

            var results = new HashSet< string >();

            for ( int i = 0; i < opcodes.Count; i++ )
            {
                Opcode op = opcodes[ i ];

                // Opcodes without arguments cannot branch anywhere.
                if ( op.Arguments == null )
                {
                    continue;
                }

                foreach ( Argument arg in op.Arguments )
                {
                    // Only destination arguments with a label name count as branches; other
                    // arguments such as constant indexes are skipped.
                    if ( ! arg.DestinationFlag || string.IsNullOrEmpty( arg.Data ) )
                    {
                        continue;
                    }

                    // A destination outside branchTargets cannot occur when the set came from
                    // CollectBranchTargetLabels, but the check keeps the result a subset of the
                    // given targets.
                    if ( ! branchTargets.Contains( arg.Data ) )
                    {
                        continue;
                    }

                    // For example, a label on opcode 3 targeted by a goto at opcode 10 is
                    // backward, while a label on opcode 12 targeted from opcode 10 is forward. A
                    // label carried by no opcode is never counted.
                    if ( labelToIdx.TryGetValue( arg.Data, out int targetIdx ) && targetIdx <= i )
                    {
                        results.Add( arg.Data ); // backward branch (includes self-loop)
                    }
                }
            }

            // A label counts once however many backward branches reach it.
            return results;
        }

        /// <summary>
        /// Returns a snapshot of savedStates restricted to backwardTargetLabels.
        /// </summary>
        private Dictionary< string, ( List< AbstractType > locals, List< AbstractType > stack ) > SnapshotStates( Dictionary< string, ( List< AbstractType > locals, List< AbstractType > stack ) > savedStates, HashSet< string > backwardTargetLabels )
        {
            // Labels that have no captured state yet are simply absent from the snapshot, which
            // BackwardStatesConverged treats as not converged.
            var result = new Dictionary< string, ( List< AbstractType >, List< AbstractType > ) >();
            foreach ( string lbl in backwardTargetLabels )
            {
                if ( savedStates.TryGetValue( lbl, out var state ) )
                {
                    // New lists are built so that the snapshot does not share list objects with
                    // savedStates.
                    result[ lbl ] = ( new List< AbstractType >( state.locals ),
                                      new List< AbstractType >( state.stack ) );
                }
            }
            return result;
        }

        /// <summary>
        /// Returns true when every backward target label has been captured in savedStates
        /// and its captured state has not changed since before the current pass.
        /// </summary>
        private bool BackwardStatesConverged( Dictionary< string, ( List< AbstractType > locals, List< AbstractType > stack ) > before,
                                              Dictionary< string, ( List< AbstractType > locals, List< AbstractType > stack ) > savedStates,
                                              HashSet< string > backwardTargetLabels )
        {
            // Every backward target must pass all three checks; one missing or changed state is
            // enough to request another pass.
            foreach ( string lbl in backwardTargetLabels )
            {
                if ( ! savedStates.TryGetValue( lbl, out var after ) )
                {
                    return false; // not yet reached
                }
                // A label captured during this pass but absent from the snapshot was reached for
                // the first time, so its state has nothing to be compared with yet.
                if ( ! before.TryGetValue( lbl, out var prev ) )
                {
                    return false;
                }
                if ( ! StatesEqual( prev, after ) )
                {
                    return false; // state still changing
                }
            }
            return true;
        }

        /// <summary>
        /// Two states are equal only when both lists have the same length and each pair of entries
        /// compares equal under AbstractType's != operator.
        /// </summary>
        private static bool StatesEqual( ( List< AbstractType > locals, List< AbstractType > stack ) a, ( List< AbstractType > locals, List< AbstractType > stack ) b )
        {
            // A difference in length already means the state changed, for example a local slot
            // added by a store or a stack that lost an entry in a merge.
            if ( a.locals.Count != b.locals.Count || a.stack.Count != b.stack.Count )
            {
                return false;
            }
            for ( int i = 0; i < a.locals.Count; i++ )
            {
                if ( a.locals[ i ] != b.locals[ i ] )
                {
                    return false;
                }
            }
            for ( int i = 0; i < a.stack.Count; i++ )
            {
                if ( a.stack[ i ] != b.stack[ i ] )
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs one full forward code-flow pass and either captures/merges branch-target
        /// states (commit == false) or also emits StackMapTable entries (commit == true).
        ///
        /// The analysis logic is identical in both modes; the commit flag gates the
        /// downstream side-effects.
        /// </summary>
        private void RunCodeFlowPass( MethodEditor me,
                                      HashSet< string > branchTargets,
                                      Dictionary< string, string > handlerMap,
                                      Dictionary< string, Dictionary< int, AbstractType > > handlerReturnConstraints,
                                      Dictionary< string, List< string > > handlerStartMap,
                                      Dictionary< string, List< string > > handlerEndMap,
                                      Dictionary< string, ( List< AbstractType > locals, List< AbstractType > stack ) > savedStates,
                                      HashSet< string > backwardTargetLabels,
                                      bool commit )
        {
            // Per-handler local types, started at the first opcode of its guarded range and
            // widened at every covered opcode. Entries stay after the range ends, because the
            // handler's own frame is built from them when its label is reached later.
            var activeHandlerLocals = new Dictionary< string, List< AbstractType > >();
            // Handlers whose guarded range covers the current opcode; a handler joins at its start
            // label and leaves at its end label.
            var activeHandlerLabels = new HashSet< string >();

            // Every pass restarts from the method's entry state, so nothing but savedStates
            // carries over between passes.
            List< AbstractType > locals = BuildInitialLocals( me );

            // The operand stack is empty on entry to a method.
            var stack = new List< AbstractType >();

            // True after an unconditional terminator until a target supplies a reachable state;
            // while true, branch destinations are not recorded.
            bool   isDeadCode          = false;
            // Set only when a target opens a block that nothing has branched to yet; while set,
            // goto and goto_w destinations are redirected.
            bool   rewriteDeadBranches = false;
            // The label of the block opened in dead code, used as the new destination for
            // redirected gotos.
            string currentDeadTarget   = null;

            // For each opcode the order is: close ending handler ranges, build the frame if it is
            // a target, open starting ranges, widen active handler locals, simulate, redirect dead
            // gotos, record destinations, then check for a terminator. The frame comes before the
            // simulation so that the opcode is simulated from the frame's state.
            foreach ( Opcode op in Opcodes )
            {
                // --- Exception handler end-range: remove completed handlers from the active set ---
                foreach ( string lbl in op.Labels )
                {
                    // Ranges end before anything else is done, so the opcode carrying the end
                    // label is not merged into that handler's locals, matching an end label that
                    // is not itself covered.
                    if ( handlerEndMap.TryGetValue( lbl, out var endingHandlers ) )
                    {
                        foreach ( string hl in endingHandlers )
                        {
                            activeHandlerLabels.Remove( hl );
                        }
                    }
                }

                // Determine if this opcode has a StackMapTable entry
                string opBranchTarget = null;

                // Only one label that is a branch target names the frame: a handler's label, or
                // else the first. Other labels on the same opcode share its position and need no
                // frame of their own.
                foreach ( string lbl in op.Labels )
                {
                    // For example, with labels L1 and H on one opcode, both targets and H a
                    // handler label, H names the frame; with two ordinary targets the first one
                    // names it.
                    if ( branchTargets.Contains( lbl ) && ( opBranchTarget == null || handlerMap.ContainsKey( lbl ) ) )
                    {
                        opBranchTarget = lbl;
                    }
                }

                // The states saved at the opcode's other labels are joined into the one that names
                // the frame.
                foreach ( string lbl in op.Labels )
                {
                    // For example, when labels A and B sit on one opcode and A names the frame,
                    // the state saved for B is merged into A's so that branches to either label
                    // shape the single frame.
                    if ( opBranchTarget != null && lbl != opBranchTarget && savedStates.TryGetValue( lbl, out var other ) )
                    {
                        CaptureOrMergeState( savedStates, opBranchTarget, other.locals, other.stack, commit );
                    }
                }

                if ( opBranchTarget != null )
                {
                    // Entries are only built in the commit pass; preparatory passes run the same
                    // logic without them.
                    StackMapFrameEntry entry = commit ? new StackMapFrameEntry() : null;

                    if ( commit )
                    {
                        entry.Label       = opBranchTarget;
                        // Every frame is written as a full frame, listing all locals and stack
                        // entries explicitly instead of as a difference from the previous frame.
                        entry.TagFrameType = StackMapFrameEntry.FrameTagType.FullFrame;
                    }

                    // Set when this target should not emit its own frame in this pass.
                    bool suppressStackMapEmission = false;

                    // The handler's catch type comes from CollectExceptionHandlerMap, where a
                    // catch-all row was already turned into java/lang/Throwable.
                    if ( handlerMap.TryGetValue( opBranchTarget, out string handlerCatch ) )
                    {
                        // Exception handler: fresh frame with only the caught exception on the stack
                        isDeadCode = false;
                        // A handler is entered through an exception, never by falling through, so
                        // the dead-code state before it does not apply.
                        rewriteDeadBranches = false;
                        currentDeadTarget = null;

                        // When no guarded range has started for this handler in this pass, for
                        // example because its start label is carried by no opcode reached so far,
                        // the current locals are used instead.
                        List< AbstractType > handlerLocals = activeHandlerLocals.TryGetValue( opBranchTarget, out var hLocals )
                            ? new List< AbstractType >( hLocals )
                            : new List< AbstractType >( locals );

                        // Apply handler return type constraints. Only a slot that the join widened to
                        // java/lang/Object is narrowed; a Top slot is set in the handler itself and a
                        // narrower class is kept.
                        if ( handlerReturnConstraints.TryGetValue( opBranchTarget, out var constraintMap ) )
                        {
                            // For example, in a method declared to return java/lang/String whose
                            // handler runs aload_2 then areturn, a slot 2 widened to
                            // java/lang/Object becomes java/lang/String in this frame.
                            for ( int li = 0; li < handlerLocals.Count; li++ )
                            {
                                if ( constraintMap.TryGetValue( li, out var constrainedType ) && IsConcreteReferenceType( handlerLocals[ li ] ) && BCEUtils.InternalClassName( handlerLocals[ li ].ClassName ) == "java/lang/Object" )
                                {
                                    handlerLocals[ li ] = constrainedType;
                                }
                            }
                        }

                        if ( commit )
                        {
                            // Emit locals
                            for ( int i = 0; i < handlerLocals.Count; i++ )
                            {
                                var lt = handlerLocals[ i ];

                                // A long or double local takes two slots, but in a frame only its
                                // first slot is listed; the Top filler after it is skipped. For
                                // example, locals [Long, Top, Integer] are emitted as Long,
                                // Integer.
                                if ( lt.Category == ByteCodeVerificationCategory.Top && i > 0 )
                                {
                                    var prev = handlerLocals[ i - 1 ];
                                    if ( prev.Category == ByteCodeVerificationCategory.Long || prev.Category == ByteCodeVerificationCategory.Double )
                                    {
                                        continue;
                                    }
                                }

                                // Converting each type also gives any class type a constant pool
                                // index, adding a class constant when none exists.
                                entry.Locals.Add( CreateResolvedVerificationType( lt ) );
                            }

                            // Emit stack: caught exception type
                            entry.Stack.Add( CreateResolvedVerificationType( AbstractType.Define( handlerCatch ) ) );
                        }

                        // Simulation continues inside the handler from the frame's locals and a
                        // stack holding exactly the caught exception.
                        locals = handlerLocals;
                        stack  = new List< AbstractType > { AbstractType.Define( handlerCatch ) };
                    }
                    else
                    {
                        // Normal branch target
                        List< AbstractType > frameLocals, frameStack;
                        bool                 isDeferral = false;
                        bool                 keepDeadState = false;

                        // A saved state exists when an earlier branch, another label on this
                        // opcode, or a previous pass (for a backward target) reached this label.
                        if ( savedStates.TryGetValue( opBranchTarget, out var branchState ) )
                        {
                            // The preceding opcode does not fall through here, so only the states
                            // that branch to this label describe it.
                            if ( isDeadCode )
                            {
                                // Ignore fallthrough if we are in dead code
                                frameLocals = new List< AbstractType >( branchState.locals );
                                frameStack  = new List< AbstractType >( branchState.stack );
                            }
                            else
                            {
                                // Merge with the fallthrough or other branches
                                var merged = MergeTypeStates( locals, stack, branchState.locals, branchState.stack, commit );
                                frameLocals = merged.locals;
                                frameStack  = merged.stack;
                            }
                        }
                        else if ( isDeadCode && backwardTargetLabels.Contains( opBranchTarget ) )
                        {
                            // Backward target: keep dead simulation continuity without
                            // committing a frame that may be overridden later.
                            isDeferral = true;
                            // This case arises when a backward target is reached in dead code
                            // before any branch to it was captured, as in the first preparatory
                            // pass; a later pass will have its state.
                            frameLocals = null;
                            frameStack  = null;
                        }
                        else
                        {
                            // No branch has reached this label yet, so the current simulated state
                            // is taken as the frame; copies keep the frame apart from the lists
                            // simulation goes on changing.
                            frameLocals = new List< AbstractType >( locals );
                            frameStack  = new List< AbstractType >( stack );

                            // A dead block that nothing has branched to yet keeps the dead state
                            // as its frame unless the heuristic below finds a captured state
                            // further down.
                            if ( isDeadCode )
                            {
                                // Keeping the flags means isDeadCode stays true, so branches
                                // inside this block are not recorded into savedStates.
                                keepDeadState = true;
                                rewriteDeadBranches = true;
                                currentDeadTarget = opBranchTarget;

                                // Double-Blind Heuristic: iconst_0, nop, ..., nop, null, areturn, ..., label:, ..., if_icmpne, label:
                                List< AbstractType > fLocals;
                                List< AbstractType > fStack;
                                // The heuristic succeeds only when the opcodes after this one are
                                // a run of NOPs ending at a target whose state was already
                                // captured.
                                if ( TryResolveDeadFrameFromFallthroughTarget( op, branchTargets, savedStates, out fLocals, out fStack ) )
                                {
                                    frameLocals = fLocals;
                                    frameStack  = fStack;
                                }
                            }
                        }

                        // A deferred target leaves locals and stack as they were, so simulation of
                        // the dead code continues without a frame.
                        if ( ! isDeferral )
                        {
                            // The dead-code flags are kept when this target opened a dead block,
                            // so that later unconditional gotos are redirected to it.
                            if ( ! keepDeadState )
                            {
                                // A target with incoming state makes the code live again, so
                                // branches after it are recorded and gotos are no longer
                                // redirected.
                                isDeadCode = false;
                                rewriteDeadBranches = false;
                                currentDeadTarget = null;
                            }

                            // The lists assigned here are never the ones stored in savedStates,
                            // because each path above copied or merged into new lists.
                            locals = frameLocals;
                            stack  = frameStack;

                            if ( commit )
                            {
                                // Emit frame from the freshly merged state
                                for ( int i = 0; i < locals.Count; i++ )
                                {
                                    var lt = locals[ i ];

                                    // Same rule as for handler frames: the Top filler after a long
                                    // or double is implied and left out.
                                    if ( lt.Category == ByteCodeVerificationCategory.Top && i > 0 )
                                    {
                                        var prev = locals[ i - 1 ];
                                        if ( prev.Category == ByteCodeVerificationCategory.Long || prev.Category == ByteCodeVerificationCategory.Double )
                                        {
                                            continue;
                                        }
                                    }

                                    entry.Locals.Add( CreateResolvedVerificationType( lt ) );
                                }

                                // Stack entries are written one per list entry; a long or double
                                // is already a single entry on the simulated stack.
                                foreach ( var st in stack )
                                {
                                    entry.Stack.Add( CreateResolvedVerificationType( st ) );
                                }
                            }
                        }
                        else
                        {
                            // No entry is added for a deferred target in this pass.
                            suppressStackMapEmission = true;
                        }
                    }

                    // In preparatory passes entry is null and nothing is added.
                    if ( commit && ! suppressStackMapEmission )
                    {
                        // AddEntry resolves every type again before appending, so types created
                        // without a pool index still get one.
                        AddEntry( entry );
                    }
                }

                // --- Exception handler start-range: add to active set and record the locals on entry ---
                // This follows the frame of a branch target, so the locals recorded are those
                // the opcode is entered with.
                foreach ( string lbl in op.Labels )
                {
                    // Ranges start after the frame is built, so the locals recorded for a handler
                    // are those the first covered opcode is entered with.
                    if ( handlerStartMap.TryGetValue( lbl, out var startingHandlers ) )
                    {
                        foreach ( string hl in startingHandlers )
                        {
                            activeHandlerLabels.Add( hl );

                            // Only the first start seen in a pass records the entry locals; a
                            // handler already recorded is widened below instead.
                            if ( ! activeHandlerLocals.ContainsKey( hl ) )
                            {
                                activeHandlerLocals[ hl ] = new List< AbstractType >( locals );
                            }
                        }
                    }
                }

                // --- Merge the current locals into the entry locals of every active handler ---
                if ( activeHandlerLabels.Count > 0 )
                {
                    // Each covered opcode's entry state is merged in before the opcode is
                    // simulated. For example, recorded locals [Integer, Top] merged with [Integer,
                    // java/lang/String] stay [Integer, Top], since Top and a class join to Top.
                    foreach ( string hl in activeHandlerLabels )
                    {
                        // An empty list is passed as the first stack, so the merged stack is
                        // always empty; only the merged locals are kept.
                        var m = MergeTypeStates( activeHandlerLocals[ hl ], new List< AbstractType >(), locals, stack, false );
                        activeHandlerLocals[ hl ] = m.locals;
                    }
                }

                // Simulation mutates locals and stack in place; everything after this line sees
                // the state after the opcode.
                SimulateOpcodeEffect( op, locals, stack );

                // --- Update Opcode to Point to the New Label ---
                if ( rewriteDeadBranches )
                {
                    // The redirect is not gated by commit, so it also happens in preparatory
                    // passes, and the changed destinations remain in the opcodes.
                    if ( op.OpcodeValue == OpcodeByteValue.GOTO || op.OpcodeValue == OpcodeByteValue.GOTO_W )
                    {
                        if ( op.Arguments != null )
                        {
                            foreach ( Argument arg in op.Arguments )
                            {
                                if ( arg.DestinationFlag )
                                {
                                    // Every destination argument of the goto is set to the label
                                    // of the block opened in dead code.
                                    arg.Data = currentDeadTarget;
                                }
                            }
                        }
                    }
                }

                // --- Record the state at each branch destination ---
                if ( op.Arguments != null && ! isDeadCode )
                {
                    // For a live opcode each destination receives the state after simulation; for
                    // example, after iload_1 and ifeq L the state saved for L no longer holds the
                    // tested int.
                    foreach ( Argument arg in op.Arguments )
                    {
                        if ( arg.DestinationFlag && ! string.IsNullOrEmpty( arg.Data ) )
                        {
                            // CaptureOrMergeState copies or merges, so later changes to locals and
                            // stack do not alter what was saved here.
                            CaptureOrMergeState( savedStates, arg.Data, locals, stack, commit );
                        }
                    }
                }

                // Control-flow termination
                if ( IsUnconditionalTerminator( op.OpcodeValue ) )
                {
                    // This runs after the destinations are recorded, so a goto's own target still
                    // gets its state before the following code is treated as dead.
                    isDeadCode = true;
                }
            }
        }

        /// <summary>
        /// For the block that follows an unconditional terminator, walk the
        /// fall-through chain past any NOP opcodes until we hit a branch target.
        /// If that target's state has already been captured, it is the frame the
        /// dead block inherits.
        /// </summary>
        private bool TryResolveDeadFrameFromFallthroughTarget( Opcode                                                                                    deadOp,
                                                               HashSet< string >                                                                         branchTargets,
                                                               Dictionary< string, ( List< AbstractType > locals, List< AbstractType > stack ) > savedStates,
                                                               out List< AbstractType >                                                                  resolvedLocals,
                                                               out List< AbstractType >                                                                  resolvedStack )
        {
            // Both outputs are null whenever false is returned.
            resolvedLocals = null; resolvedStack = null;
            // IndexOf gives -1 when the opcode is not in the list, and the search is then
            // abandoned.
            int deadIdx = Opcodes.IndexOf(deadOp);
            if (deadIdx < 0) return false;

            // The search starts after the opcode carrying the dead block's label, which itself is
            // neither tested for NOP nor used as the target.
            for (int i = deadIdx + 1; i < Opcodes.Count; i++)
            {
                Opcode candidateOp = Opcodes[i];

                string branchTargetLabel = null;
                foreach (string lbl in candidateOp.Labels)
                {
                    // The first label on the opcode that is a branch target is taken, whether or
                    // not others follow it.
                    if (branchTargets.Contains(lbl)) { branchTargetLabel = lbl; break; }
                }
                if (branchTargetLabel != null)
                {
                    // The captured state is copied so that simulation from this frame cannot
                    // change the saved state.
                    if (savedStates.TryGetValue(branchTargetLabel, out var state))
                    {
                        resolvedLocals = new List< AbstractType >(state.locals);
                        resolvedStack  = new List< AbstractType >(state.stack);
                        // For example, for a dead block followed by two NOPs and then a target
                        // whose state was captured, that state becomes the dead block's frame.
                        return true;
                    }

                    // Branch target not yet analyzed
                    return false;
                }

                // Stop at any opcode other than NOP
                if (candidateOp.OpcodeValue != OpcodeByteValue.NOP)
                {
                    // Any other opcode before a target ends the walk, since the dead block then
                    // does its own work and the later state does not describe it.
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Resolves every local and stack type in place before appending, so the table is built
        /// only from types with a pool index. Null lists are skipped.
        /// </summary>
        public void AddEntry( StackMapFrameEntry entry )
        {
            // Ensure every VerificationType in the entry has Resolved = true and a valid
            // constant pool Index.
            if ( entry.Locals != null )
            {
                for ( int i = 0; i < entry.Locals.Count; i++ )
                {
                    ResolveType( entry.Locals[ i ] );
                }
            }

            if ( entry.Stack != null )
            {
                for ( int i = 0; i < entry.Stack.Count; i++ )
                {
                    ResolveType( entry.Stack[ i ] );
                }
            }

            Entries.Add( entry );
        }

        /// <summary>
        /// Writes the frames back to Parent; it must run after the analysis, because an empty
        /// Entries leaves Parent unchanged.
        /// </summary>
        public void SaveStackMapFrameTable()
        {
            StackMapTableAttributeInfo stackMapTable = null;

            // The attribute is added only when at least one frame exists, in place of any earlier one.
            if ( Entries.Count > 0 )
            {
                // Removing first keeps a single StackMapTable attribute on the Code attribute.
                Parent.RemoveAttributeByName( "StackMapTable" );
                // The attribute is built from the current Entries list; entries added after this
                // call are not part of it.
                stackMapTable = ClassEditor.CreateStackMapTableAttribute( Entries );
                Parent.AddAttribute( stackMapTable );
            }
        }

        /// <summary>
        /// Called at the start of each analysis so frames do not accumulate across calls.
        /// </summary>
        public void ClearEntries()
        {
            Entries.Clear();
        }

        /// <summary>
        /// These read through Parent on each access, so they reflect whatever Parent holds at the
        /// time.
        /// </summary>
        public int      MaxLocals => Parent.MaxLocals;
        public int      MaxStack => Parent.MaxStack;
        /// <summary>
        /// Reading ClassName before DetermineStackMapFrameEntriesAndUpdate has set ClassEditor
        /// dereferences a null.
        /// </summary>
        public string   ClassName => ClassEditor.ClassName;

        public ClassEditor          ClassEditor { get; private set; }
        public CodeAttributeInfo    Parent { get; private set; }

        /// <summary>
        /// When Parent.Opcodes is null, each access returns a new empty list, so nothing added to
        /// that list is kept.
        /// </summary>
        public List< Opcode >       Opcodes
        {
            get
            {
                List< Opcode > tmp = null;

                if ( Parent.Opcodes == null )
                {
                    tmp = new List<Opcode>();
                }
                else
                {
                    tmp = Parent.Opcodes;
                }

                return tmp;
            }
        }

        /// <summary>
        /// Captures the current register state if we haven't seen this label yet;
        /// if we HAVE, it merges with the stored state to find the Common Supertype.
        /// </summary>
        private void CaptureOrMergeState( Dictionary<string, (List<AbstractType> locals, List<AbstractType> stack)> savedStates,
                                          string label, List<AbstractType> locals, List<AbstractType> stack, bool strict )
        {
            // An existing state for the label is replaced by its join with the new one; a first
            // state is stored as copies.
            if ( savedStates.TryGetValue( label, out var existing ) )
            {
                savedStates[ label ] = MergeTypeStates( existing.locals, existing.stack, locals, stack, strict );
            }
            else
            {
                // Copying matters because the caller keeps changing the same lists while
                // simulating the following opcodes.
                savedStates[ label ] = (new List< AbstractType >( locals ), new List< AbstractType >( stack ));
            }
        }

        /// <summary>
        /// Performs element-by-element slot merging using verification structural rules.
        /// </summary>
        private (List<AbstractType> locals, List<AbstractType> stack) MergeTypeStates(
            List<AbstractType> locals1, List<AbstractType> stack1,
            List<AbstractType> locals2, List<AbstractType> stack2, bool strict = true )
        {
            // 1. Merge locals slot-by-slot.  A slot absent from one side (index beyond
            //    its list length) is treated as Top.
            int localCount = Math.Max( locals1.Count, locals2.Count );
            // For example, locals [Integer] and [Integer, java/lang/String] give [Integer, Top],
            // because the missing slot counts as Top and Top joined with a class is Top.
            var mergedLocals = new List< AbstractType >( localCount );

            for ( int i = 0; i < localCount; i++ )
            {
                AbstractType t1 = i < locals1.Count ? locals1[ i ] : AbstractType.Top;
                AbstractType t2 = i < locals2.Count ? locals2[ i ] : AbstractType.Top;
                mergedLocals.Add( MergeSingleType( t1, t2 ) );
            }

            // 2. Merge the stack; if the depths mismatch, only the common prefix is kept
            if ( stack1.Count != stack2.Count )
            {
                // For example, stacks [Integer, java/lang/String] and [Integer] keep only the
                // first entry, giving [Integer].
                int minCount = Math.Min( stack1.Count, stack2.Count );
                var mergedPrefix = new List< AbstractType >( minCount );
                for (int i = 0; i < minCount; i++)
                {
                    mergedPrefix.Add(MergeSingleType(stack1[i], stack2[i]));
                }

                return (mergedLocals, mergedPrefix);
            }
            else
            {
                // With equal depth each position is joined; for example, [Null] and
                // [java/lang/String] give [java/lang/String].
                int stackCount = stack1.Count;
                var mergedStack = new List< AbstractType >( stackCount );

                for ( int i = 0; i < stackCount; i++ )
                {
                    mergedStack.Add( MergeSingleType( stack1[ i ], stack2[ i ] ) );
                }

                return (mergedLocals, mergedStack);
            }
        }

        /// <summary>
        /// Resolves two types to a single verification type.
        /// </summary>
        private AbstractType MergeSingleType( AbstractType a, AbstractType b )
        {
            // Identical types join to themselves. This includes Top, Null, primitives and equal
            // class types, also when one was made from a descriptor and the other from a class constant.
            if ( a == b || ( IsConcreteReferenceType( a ) && IsConcreteReferenceType( b ) && BCEUtils.InternalClassName( a.ClassName ) == BCEUtils.InternalClassName( b.ClassName ) ) )
            {
                // The first argument is returned, so callers get the type object already held in
                // that state.
                return a;
            }

            // Boolean, byte, char, short and int values are all the one int verification type.
            if ( a.Category == ByteCodeVerificationCategory.Integer && b.Category == ByteCodeVerificationCategory.Integer )
            {
                // Any two int-category types join to the first one.
                return a;
            }

            // Null resolution: if one branch has null and the other a real Object,
            // the merged result is the real Object.
            if ( a.Category == ByteCodeVerificationCategory.Null && IsConcreteReferenceType( b ) )
            {
                // Null only joins this way with a class type; Null joined with an int or with an
                // uninitialized type falls through to Top.
                return b;
            }

            if ( b.Category == ByteCodeVerificationCategory.Null && IsConcreteReferenceType( a ) )
            {
                return a;
            }

            // Reference Merge (Common Supertype)
            if ( IsConcreteReferenceType( a ) && IsConcreteReferenceType( b ) )
            {
                // Two arrays of references join element by element. For example, [Ljava/lang/String;
                // and [Ljava/lang/Integer; give [Ljava/lang/Object;.
                string an = BCEUtils.InternalClassName( a.ClassName ), bn = BCEUtils.InternalClassName( b.ClassName );
                if ( an.Length > 2 && bn.Length > 2 && an[ 0 ] == '[' && bn[ 0 ] == '[' && "L[".Contains( an[ 1 ] ) && "L[".Contains( bn[ 1 ] ) )
                {
                    AbstractType e = MergeSingleType( AbstractType.Define( an[ 1 ] == 'L' ? an[ 2..^1 ] : an[ 1.. ] ), AbstractType.Define( bn[ 1 ] == 'L' ? bn[ 2..^1 ] : bn[ 1.. ] ) );
                    string en = BCEUtils.InternalClassName( e.ClassName );
                    // The joined element is wrapped back into an array: an element that is itself
                    // an array gets a plain [ prefix, a class gets [L and ;.
                    return AbstractType.Define( "[" + ( en[ 0 ] == '[' ? en : "L" + en + ";" ) );
                }

                // The resolver is optional; with no ClassEditor or no resolver the join falls back
                // to java/lang/Object.
                var resolver = ClassEditor?.CommonAncestorResolver;
                if ( resolver != null )
                {
                    // The resolver receives internal names and its answer is converted to an
                    // internal name again.
                    string lcaInternal = resolver ( BCEUtils.InternalClassName ( a.ClassName ), BCEUtils.InternalClassName ( b.ClassName ) );
                    // A null or empty answer means the resolver could not find a common ancestor,
                    // so the fallback below is used.
                    if ( ! string.IsNullOrEmpty( lcaInternal ) )
                    {
                        return AbstractType.Define( BCEUtils.InternalClassName ( lcaInternal ) );
                    }
                }

                // Without a common ancestor two distinct class types join to java/lang/Object.
                return AbstractType.Define( "java/lang/Object" );
            }

            // Clean conflict (e.g. int vs float) -> Top
            return AbstractType.Top;
        }

        /// <summary>
        /// Only the Object category counts; Null, Top, primitives and the two uninitialized
        /// categories are not concrete references here.
        /// </summary>
        private static bool IsConcreteReferenceType( AbstractType t )
        {
            return t.Category == ByteCodeVerificationCategory.Object;
        }

        private HashSet< string > CollectBranchTargetLabels()
        {
            // A set, so a label reached by several branches is listed once.
            var          targets = new HashSet< string >();
            List< Opcode > opcodes = Opcodes;

            foreach ( Opcode op in opcodes )
            {
                if ( op.Arguments == null )
                {
                    continue;
                }
                foreach ( Argument arg in op.Arguments )
                {
                    // Every destination argument of every opcode is a target, whatever the branch
                    // kind.
                    if ( arg.DestinationFlag && ! string.IsNullOrEmpty( arg.Data ) )
                    {
                        targets.Add( arg.Data );
                    }
                }
            }

            // Exception handler labels are also targets
            foreach ( ExceptionTableEntry ete in Parent.ExceptionTable )
            {
                // Handler labels need frames because control enters them from the exception table,
                // not from any branch opcode.
                if ( ! string.IsNullOrEmpty( ete.HandlerLabel ) )
                {
                    targets.Add( ete.HandlerLabel );
                }
            }

            // Every opcode that follows an unconditional terminator (athrow, goto, return, tableswitch, etc.)
            // needs a leading frame. When such an opcode is unlabelled, stamp a synthetic "__smf_synth_N"
            // label onto it so it is added to the targets below.
            HashSet< string > usedLabels = null;
            // Counts upwards across the whole method, so the synthetic labels are unique among
            // themselves.
            int                     syntheticCounter = 0;

            // The last opcode has no successor, so it is never examined; with an empty list the
            // loop does not run.
            for ( int i = 0; i < opcodes.Count - 1; i++ )
            {
                if ( ! IsUnconditionalTerminator( opcodes[ i ].OpcodeValue ) )
                {
                    continue;
                }

                Opcode next = opcodes[ i + 1 ];

                // A successor that already carries a label needs no synthetic one; its labels are
                // added as targets by the next loop.
                if ( next.Labels != null && next.Labels.Count > 0 )
                {
                    continue;
                }

                // Lazily build whole-method used-label set on first need.
                if ( usedLabels == null )
                {
                    // Built once on first need, so methods without unlabelled successors never
                    // scan all labels.
                    usedLabels = new HashSet< string >();
                    foreach ( Opcode o in opcodes )
                    {
                        foreach ( string l in o.Labels )
                        {
                            usedLabels.Add( l );
                        }
                    }
                }

                string synthetic;
                // Numbers already taken are skipped; for example, if __smf_synth_0 is already a
                // label, the loop moves on to __smf_synth_1.
                do
                {
                    synthetic = "__smf_synth_" + syntheticCounter;
                    syntheticCounter++;
                }
                while ( usedLabels.Contains( synthetic ) );

                // Recording the new label prevents the next synthetic label from reusing it.
                usedLabels.Add( synthetic );
                // The label is added to the opcode itself, so it stays in the method and a later
                // analysis sees it as an ordinary label.
                next.AddLabel( synthetic );
            }

            // Add every label on unconditional-terminator successors as a branch target.
            for ( int i = 0; i < opcodes.Count - 1; i++ )
            {
                // Runs after the labelling loop, so every successor of a terminator now carries at
                // least one label.
                if ( ! IsUnconditionalTerminator( opcodes[ i ].OpcodeValue ) )
                {
                    continue;
                }

                Opcode next = opcodes[ i + 1 ];

                if ( next.Labels == null )
                {
                    continue;
                }

                foreach ( string lbl in next.Labels )
                {
                    // All labels on such an opcode become targets, not just the synthetic one, and
                    // RunCodeFlowPass later picks which of them names the frame.
                    targets.Add( lbl );
                }
            }

            return targets;
        }

        /// <summary>
        /// Opcodes after which control never falls through. Switches are included because every
        /// path out of them goes through explicit destinations.
        /// </summary>
        private static bool IsUnconditionalTerminator( OpcodeByteValue ov )
        {
            return ov == OpcodeByteValue.ATHROW || ov == OpcodeByteValue.GOTO    || ov == OpcodeByteValue.GOTO_W ||
                   ov == OpcodeByteValue.RETURN || ov == OpcodeByteValue.IRETURN || ov == OpcodeByteValue.LRETURN ||
                   ov == OpcodeByteValue.FRETURN || ov == OpcodeByteValue.DRETURN || ov == OpcodeByteValue.ARETURN ||
                   ov == OpcodeByteValue.TABLESWITCH || ov == OpcodeByteValue.LOOKUPSWITCH;
        }

        private Dictionary< string, string > CollectExceptionHandlerMap()
        {
            // Maps each handler label to the single class type its frame puts on the stack.
            var map = new Dictionary< string, string >();

            foreach ( ExceptionTableEntry ete in Parent.ExceptionTable )
            {
                if ( ! string.IsNullOrEmpty( ete.HandlerLabel ) )
                {
                    // A catch-all row gets java/lang/Throwable as its stack type.
                    string catchClass = ExceptionTableEntry.IsCatchAllSentinel( ete.CatchTypeClass ) ? "java/lang/Throwable" : ete.CatchTypeClass;

                    // Rows that share a handler with different catch classes (a multi-catch) give
                    // it their common supertype, java/lang/Throwable when no resolver knows it.
                    if ( map.TryGetValue( ete.HandlerLabel, out string earlier ) && earlier != catchClass )
                    {
                        // For example, a handler shared by rows catching java/io/IOException and
                        // java/lang/IllegalStateException gets whatever the resolver answers for
                        // that pair, or java/lang/Throwable. A third row is joined with that
                        // result.
                        catchClass = ClassEditor?.CommonAncestorResolver?.Invoke( BCEUtils.InternalClassName( earlier ), BCEUtils.InternalClassName( catchClass ) ) ?? "java/lang/Throwable";
                    }
                    // Rows with the same catch class as an earlier row leave the stored class
                    // unchanged.
                    map[ ete.HandlerLabel ] = catchClass;
                }
            }

            return map;
        }

        /// <summary>
        /// Builds a map from try-block start label to the list of handler labels whose guarded
        /// range begins at that label.
        /// </summary>
        private Dictionary< string, List< string > > CollectHandlerStartMap()
        {
            // A start label may begin several guarded ranges, as with nested try blocks, so it
            // maps to a list of handlers.
            var map = new Dictionary< string, List< string > >();

            foreach ( ExceptionTableEntry ete in Parent.ExceptionTable )
            {
                // Rows without a start or handler label cannot be tracked as ranges.
                if ( string.IsNullOrEmpty(ete.StartLabel) || string.IsNullOrEmpty(ete.HandlerLabel) )
                {
                    continue;
                }

                if ( ! map.TryGetValue( ete.StartLabel, out var list ) )
                {
                    list = new List< string >();
                    map[ ete.StartLabel ] = list;
                }
                // A handler is listed once per start label even if several rows repeat the pair.
                if ( ! list.Contains( ete.HandlerLabel ) )
                {
                    list.Add( ete.HandlerLabel );
                }
            }

            return map;
        }

        /// <summary>
        /// Builds a map from try-block end label to the list of handler labels whose guarded
        /// range ends at that label (the opcode carrying it is NOT covered by that handler).
        /// </summary>
        private Dictionary< string, List< string > > CollectHandlerEndMap()
        {
            // Mirrors CollectHandlerStartMap so that RunCodeFlowPass can remove a handler from its
            // active set at the opcode carrying the end label.
            var map = new Dictionary< string, List< string > >();

            foreach ( ExceptionTableEntry ete in Parent.ExceptionTable )
            {
                // Rows without an end label are never removed from the active set once started.
                if ( string.IsNullOrEmpty(ete.EndLabel) || string.IsNullOrEmpty(ete.HandlerLabel) )
                {
                    continue;
                }

                if ( !map.TryGetValue( ete.EndLabel, out var list ) )
                {
                    list = new List< string >();
                    map[ ete.EndLabel ] = list;
                }
                // Duplicate rows for the same end label and handler add the handler only once.
                if ( ! list.Contains( ete.HandlerLabel ) )
                {
                    list.Add( ete.HandlerLabel );
                }
            }

            return map;
        }

        /// <summary>
        /// Scans forward from the handler label to its first areturn. If the instruction before
        /// it is an aload, that local slot is constrained to the method's declared return type.
        /// </summary>
        private Dictionary< int, AbstractType > CollectHandlerReturnConstraints( string handlerLabel, MethodEditor me )
        {
            // Keys are local slot numbers, values the type that slot must have in the handler's
            // frame.
            var constraints = new Dictionary< int, AbstractType >();
            ClassFileBaseDescriptor ret = me.MethodDescriptor.GetReturns();
            // A void method never runs areturn with a value, so there is nothing to constrain.
            if ( ret.TypeCode == 'V' ) return constraints;

            // The declared return type is built once and shared by every constraint this handler
            // receives.
            AbstractType declaredReturn = AbstractType.Define( ret );
            
            // Opcodes before the handler label are skipped until the scan is engaged.
            bool engagedHandler = false;
            Opcode prevOp = null;

            foreach ( Opcode op in Opcodes )
            {
                if ( ! engagedHandler )
                {
                    // The scan starts at the opcode carrying the handler label. It ends with the
                    // handler's own block, at its first unconditional terminator.
                    if ( ! op.HasLabel( handlerLabel ) ) continue;
                    // Once engaged, the scan continues in opcode order regardless of labels on
                    // later opcodes.
                    engagedHandler = true;
                }

                // prevOp is null when the areturn carries the handler label itself, and then no
                // slot is constrained. For example, a handler running astore_2, aload_2, areturn
                // constrains slot 2.
                if ( op.OpcodeValue == OpcodeByteValue.ARETURN && prevOp != null )
                {
                    int aloadSlot = GetALoadSlot( prevOp );
                    if ( aloadSlot >= 0 )
                    {
                        // Enforce the declared return type as the verification type for this local slot
                        constraints[ aloadSlot ] = declaredReturn;
                    }
                    // Only the first areturn is examined, whether or not the opcode before it is
                    // an aload.
                    break; // One areturn per handler structure
                }

                // Any other terminator, such as athrow or goto, ends the handler's block without a
                // constraint.
                if ( IsUnconditionalTerminator( op.OpcodeValue ) ) break;

                // Set only for engaged opcodes, so the instruction just before an areturn is
                // always inside the scanned block.
                prevOp = op;
            }

            return constraints;
        }

        // Returns the local slot read by an aload instruction, or -1 for any other opcode.
        private int GetALoadSlot( Opcode op )
        {
            // The slot comes from the opcode form for aload_0 to aload_3 and from the first
            // argument for the generic form.
            switch ( op.OpcodeValue )
            {
                case OpcodeByteValue.ALOAD_0: return 0;
                case OpcodeByteValue.ALOAD_1: return 1;
                case OpcodeByteValue.ALOAD_2: return 2;
                case OpcodeByteValue.ALOAD_3: return 3;
                case OpcodeByteValue.ALOAD:   return op.Arguments != null && op.Arguments.Count > 0 ? op.Arguments[0].Value : -1;
            }
            return -1;
        }

        /// <summary>
        /// Builds the initial local variable type list for a method.
        /// Slot 0 is 'this' for instance methods (or absent for statics).
        /// Parameters follow, with Long/Double parameters taking two slots (the second is Top).
        /// Any remaining slots (beyond parameters) are not included here;
        /// they will be filled in as store instructions are encountered.
        /// </summary>
        private List< AbstractType > BuildInitialLocals( MethodEditor me )
        {
            // Only the parameter slots are filled; slots above them appear later when SimLocalSet
            // pads the list.
            var locals = new List< AbstractType >();

            // Instance methods have the receiver in slot 0, typed as the class being edited; in a
            // constructor it is uninitialized until another constructor is called on it.
            if ( ! me.Static )
            {
                // The receiver is typed as the class being edited; for an ordinary instance method
                // it starts out initialized.
                AbstractType self = AbstractType.Define( ClassEditor.ClassName );
                if ( me.Name == "<init>" )
                {
                    // Marking it Resolved keeps CreateResolvedVerificationType and ResolveType
                    // from turning it back into an Object type with a pool index.
                    self.Category = ByteCodeVerificationCategory.UninitializedThis;
                    self.Resolved = true;
                }
                locals.Add( self );
            }

            // For example, a static method (JLjava/lang/String;)V starts with [Long, Top,
            // java/lang/String], and an instance method (ID)V starts with [this, Integer, Double,
            // Top].
            foreach ( ClassFileBaseDescriptor param in me.MethodDescriptor.GetParameters() )
            {
                locals.Add( AbstractType.Define( param ) );

                // Arrays of long or double are references and take a single slot, hence the
                // dimension check.
                if ( ( param.TypeCode == 'J' || param.TypeCode == 'D' ) && param.Dimensions == 0 )
                {
                    locals.Add( AbstractType.Top );
                }
            }

            return locals;
        }

        /// <summary>
        /// Turns an analysis type into the verification type written to a frame, adding a class
        /// constant to the pool when the class has none.
        /// </summary>
        private VerificationType CreateResolvedVerificationType( AbstractType at )
        {
            VerificationType vt = at.VerificationType;

            // Types already resolved, such as uninitialized entries or those handled earlier, and
            // types without a class name, are returned as they are.
            if ( ! vt.Resolved && ! string.IsNullOrWhiteSpace( vt.ClassName ) )
            {
                string classIntName = BCEUtils.InternalClassName( vt.ClassName );

                // An index of 0 means no class constant for the name exists, since 0 is never a
                // valid constant pool index.
                ushort idx = ClassEditor.IndexOfClassConstant( classIntName );

                if ( idx == 0 )
                {
                    ClassPoolEntry cpe = new ClassPoolEntry();
                    cpe.ClassName = vt.ClassName;
                    // The new constant's index replaces the 0, so the frame refers to a real class
                    // entry.
                    idx = (ushort) ClassEditor.AddConstant( cpe );
                }

                vt.Index = idx;
                vt.Resolved = true;
                // A type with a class name is written as an Object verification type after
                // resolution.
                vt.Category = ByteCodeVerificationCategory.Object;
            }

            return vt;
        }

        /// <summary>
        /// Simulates the effect of the current instruction on both the operand stack and the
        /// local variable slot list.
        /// </summary>
        private void SimulateOpcodeEffect( Opcode op, List< AbstractType > locals, List< AbstractType > stack )
        {
            // Long and double values take one entry on the simulated stack, while in locals they
            // take two slots; the cat-2 checks below rely on this.
            OpcodeByteValue ov = op.OpcodeValue;

            switch ( ov )
            {
                // -------------------------------------------------------
                // 0-operand pushes
                // -------------------------------------------------------
                case OpcodeByteValue.ICONST_M1:
                case OpcodeByteValue.ICONST_0:
                case OpcodeByteValue.ICONST_1:
                case OpcodeByteValue.ICONST_2:
                case OpcodeByteValue.ICONST_3:
                case OpcodeByteValue.ICONST_4:
                case OpcodeByteValue.ICONST_5:
                case OpcodeByteValue.BIPUSH:
                case OpcodeByteValue.SIPUSH:
                    // Every int constant form, including bipush and sipush, pushes one int entry.
                    stack.Add( AbstractType.Integer );
                    break;

                case OpcodeByteValue.LCONST_0:
                case OpcodeByteValue.LCONST_1:
                    stack.Add( AbstractType.Long );
                    break;

                case OpcodeByteValue.FCONST_0:
                case OpcodeByteValue.FCONST_1:
                case OpcodeByteValue.FCONST_2:
                    stack.Add( AbstractType.Float );
                    break;

                case OpcodeByteValue.DCONST_0:
                case OpcodeByteValue.DCONST_1:
                    stack.Add( AbstractType.Double );
                    break;

                // -------------------------------------------------------
                // Integer local loads
                // -------------------------------------------------------
                case OpcodeByteValue.ILOAD:
                case OpcodeByteValue.ILOAD_0:
                case OpcodeByteValue.ILOAD_1:
                case OpcodeByteValue.ILOAD_2:
                case OpcodeByteValue.ILOAD_3:
                    // Loads push the type named by the opcode, not the type held in the slot.
                    stack.Add( AbstractType.Integer );
                    break;

                // -------------------------------------------------------
                // Long local loads
                // -------------------------------------------------------
                case OpcodeByteValue.LLOAD:
                case OpcodeByteValue.LLOAD_0:
                case OpcodeByteValue.LLOAD_1:
                case OpcodeByteValue.LLOAD_2:
                case OpcodeByteValue.LLOAD_3:
                    stack.Add( AbstractType.Long );
                    break;

                // -------------------------------------------------------
                // Float local loads
                // -------------------------------------------------------
                case OpcodeByteValue.FLOAD:
                case OpcodeByteValue.FLOAD_0:
                case OpcodeByteValue.FLOAD_1:
                case OpcodeByteValue.FLOAD_2:
                case OpcodeByteValue.FLOAD_3:
                    stack.Add( AbstractType.Float );
                    break;

                // -------------------------------------------------------
                // Double local loads
                // -------------------------------------------------------
                case OpcodeByteValue.DLOAD:
                case OpcodeByteValue.DLOAD_0:
                case OpcodeByteValue.DLOAD_1:
                case OpcodeByteValue.DLOAD_2:
                case OpcodeByteValue.DLOAD_3:
                    stack.Add( AbstractType.Double );
                    break;

                // -------------------------------------------------------
                // Null
                // -------------------------------------------------------
                case OpcodeByteValue.ACONST_NULL:
                    stack.Add( AbstractType.Null );
                    break;

                // -------------------------------------------------------
                // Reference local loads
                // -------------------------------------------------------
                case OpcodeByteValue.ALOAD:
                {
                    // A generic aload without an argument reads slot 0.
                    int slot = ( op.Arguments != null && op.Arguments.Count > 0 ) ? op.Arguments[ 0 ].Value : 0;
                    // When the slot is beyond the list, nothing is pushed, so the stack ends one
                    // entry short.
                    if ( locals.Count > slot )
                    {
                        // Reference loads push the type the slot currently holds, so class
                        // information flows from stores to loads.
                        stack.Add( locals[ slot ] );
                    }
                    break;
                }
                case OpcodeByteValue.ALOAD_0:
                    if ( locals.Count > 0 )
                    {
                        stack.Add( locals[ 0 ] );
                    }
                    break;
                case OpcodeByteValue.ALOAD_1:
                    if ( locals.Count > 1 )
                    {
                        stack.Add( locals[ 1 ] );
                    }
                    break;
                case OpcodeByteValue.ALOAD_2:
                    if ( locals.Count > 2 )
                    {
                        stack.Add( locals[ 2 ] );
                    }
                    break;
                case OpcodeByteValue.ALOAD_3:
                    if ( locals.Count > 3 )
                    {
                        stack.Add( locals[ 3 ] );
                    }
                    break;

                // -------------------------------------------------------
                // Integer local stores
                // -------------------------------------------------------
                case OpcodeByteValue.ISTORE_0:
                    // Primitive stores pop the value and write the type named by the opcode.
                    SimStackPop( stack ); SimLocalSet( locals, 0, AbstractType.Integer );
                    break;
                case OpcodeByteValue.ISTORE_1:
                    SimStackPop( stack ); SimLocalSet( locals, 1, AbstractType.Integer );
                    break;
                case OpcodeByteValue.ISTORE_2:
                    SimStackPop( stack ); SimLocalSet( locals, 2, AbstractType.Integer );
                    break;
                case OpcodeByteValue.ISTORE_3:
                    SimStackPop( stack ); SimLocalSet( locals, 3, AbstractType.Integer );
                    break;
                case OpcodeByteValue.ISTORE:
                {
                    int slot = ( op.Arguments != null && op.Arguments.Count > 0 ) ? op.Arguments[ 0 ].Value : 0;
                    SimStackPop( stack ); SimLocalSet( locals, slot, AbstractType.Integer );
                    break;
                }

                // -------------------------------------------------------
                // Reference local stores
                // -------------------------------------------------------
                case OpcodeByteValue.ASTORE_0:
                    // Reference stores keep the popped type; an empty stack gives Top.
                    SimLocalSet( locals, 0, SimStackPopReturn( stack ) );
                    break;
                case OpcodeByteValue.ASTORE_1:
                    SimLocalSet( locals, 1, SimStackPopReturn( stack ) );
                    break;
                case OpcodeByteValue.ASTORE_2:
                    SimLocalSet( locals, 2, SimStackPopReturn( stack ) );
                    break;
                case OpcodeByteValue.ASTORE_3:
                    SimLocalSet( locals, 3, SimStackPopReturn( stack ) );
                    break;
                case OpcodeByteValue.ASTORE:
                {
                    int slot = ( op.Arguments != null && op.Arguments.Count > 0 ) ? op.Arguments[ 0 ].Value : 0;
                    SimLocalSet( locals, slot, SimStackPopReturn( stack ) );
                    break;
                }

                // -------------------------------------------------------
                // Binary integer comparisons (pop 2, no value)
                // -------------------------------------------------------
                case OpcodeByteValue.IF_ICMPEQ:
                case OpcodeByteValue.IF_ICMPNE:
                case OpcodeByteValue.IF_ICMPLT:
                case OpcodeByteValue.IF_ICMPGE:
                case OpcodeByteValue.IF_ICMPGT:
                case OpcodeByteValue.IF_ICMPLE:
                    // Both compared ints are popped; the state saved for the branch destination is
                    // taken after these pops.
                    SimStackPop( stack );
                    SimStackPop( stack );
                    break;

                // -------------------------------------------------------
                // Reference comparisons (pop 2, no value)
                // -------------------------------------------------------
                case OpcodeByteValue.IF_ACMPEQ:
                case OpcodeByteValue.IF_ACMPNE:
                    SimStackPop( stack );
                    SimStackPop( stack );
                    break;

                // -------------------------------------------------------
                // Unary integer comparisons (pop 1)
                // -------------------------------------------------------
                case OpcodeByteValue.IFEQ:
                case OpcodeByteValue.IFNE:
                case OpcodeByteValue.IFLT:
                case OpcodeByteValue.IFGE:
                case OpcodeByteValue.IFGT:
                case OpcodeByteValue.IFLE:
                    SimStackPop( stack );
                    break;

                // -------------------------------------------------------
                // Array length: pops array ref, pushes int
                // -------------------------------------------------------
                case OpcodeByteValue.ARRAYLENGTH:
                    SimStackPop( stack );
                    stack.Add( AbstractType.Integer );
                    break;

                // -------------------------------------------------------
                // Static field get/put
                // -------------------------------------------------------
                case OpcodeByteValue.GETSTATIC:
                    if ( op.Arguments != null && op.Arguments.Count > 0 )
                    {
                        // The pushed type comes from AbstractType.Define for the field reference
                        // argument.
                        stack.Add( AbstractType.Define( ClassEditor, op.Arguments[ 0 ], false ) );
                    }
                    break;
                case OpcodeByteValue.PUTSTATIC:
                    SimStackPop( stack );
                    break;

                // -------------------------------------------------------
                // Instance field get/put
                // -------------------------------------------------------
                case OpcodeByteValue.GETFIELD:
                    // The object reference is popped before the field's type is pushed.
                    SimStackPop( stack );
                    if ( op.Arguments != null && op.Arguments.Count > 0 )
                    {
                        stack.Add( AbstractType.Define( ClassEditor, op.Arguments[ 0 ], false ) );
                    }

                    break;
                case OpcodeByteValue.PUTFIELD:
                    // Both the value and the object reference are popped.
                    SimStackPop( stack );
                    SimStackPop( stack );
                    break;

                // -------------------------------------------------------
                // Method invocations
                // -------------------------------------------------------
                case OpcodeByteValue.INVOKEVIRTUAL:
                case OpcodeByteValue.INVOKESPECIAL:
                case OpcodeByteValue.INVOKEINTERFACE:
                    // invokevirtual, invokespecial and invokeinterface all pop a receiver after
                    // the arguments.
                    SimulateInvoke( op, locals, stack, isStatic: false );
                    break;
                case OpcodeByteValue.INVOKESTATIC:
                    SimulateInvoke( op, locals, stack, isStatic: true );
                    break;
                case OpcodeByteValue.INVOKEDYNAMIC:
                    SimulateInvokeDynamic( op, stack );
                    break;

                // -------------------------------------------------------
                // Integer binary operations (pop 2, push int)
                // -------------------------------------------------------
                case OpcodeByteValue.IADD:
                case OpcodeByteValue.ISUB:
                case OpcodeByteValue.IMUL:
                case OpcodeByteValue.IDIV:
                case OpcodeByteValue.IREM:
                case OpcodeByteValue.ISHL:
                case OpcodeByteValue.ISHR:
                case OpcodeByteValue.IUSHR:
                case OpcodeByteValue.IAND:
                case OpcodeByteValue.IOR:
                case OpcodeByteValue.IXOR:
                    SimStackPop( stack );
                    SimStackPop( stack );
                    // Integer binary operations replace two entries with one int.
                    stack.Add( AbstractType.Integer );
                    break;

                case OpcodeByteValue.INEG:
                    SimStackPop( stack );
                    stack.Add( AbstractType.Integer );
                    break;

                case OpcodeByteValue.I2L:
                case OpcodeByteValue.F2L:
                case OpcodeByteValue.D2L:
                    SimStackPop( stack );
                    // Conversions replace the single top entry with the target type.
                    stack.Add( AbstractType.Long );
                    break;
                case OpcodeByteValue.L2I:
                case OpcodeByteValue.F2I:
                case OpcodeByteValue.D2I:
                    SimStackPop( stack );
                    stack.Add( AbstractType.Integer );
                    break;
                case OpcodeByteValue.D2F:
                case OpcodeByteValue.I2F:
                case OpcodeByteValue.L2F:
                    SimStackPop( stack );
                    stack.Add( AbstractType.Float );
                    break;
                case OpcodeByteValue.I2D:
                case OpcodeByteValue.L2D:
                case OpcodeByteValue.F2D:
                    SimStackPop( stack );
                    stack.Add( AbstractType.Double );
                    break;

                // -------------------------------------------------------
                // Long binary operations (pop 2, push long - category 2 = 1 entry)
                // -------------------------------------------------------
                case OpcodeByteValue.LADD:
                case OpcodeByteValue.LSUB:
                case OpcodeByteValue.LMUL:
                case OpcodeByteValue.LDIV:
                case OpcodeByteValue.LREM:
                case OpcodeByteValue.LAND:
                case OpcodeByteValue.LOR:
                case OpcodeByteValue.LXOR:
                    SimStackPop( stack );
                    SimStackPop( stack );
                    stack.Add( AbstractType.Long );
                    break;

                // Shift operations: shift amount is int, value is long, push long
                case OpcodeByteValue.LSHL:
                case OpcodeByteValue.LSHR:
                case OpcodeByteValue.LUSHR:
                    SimStackPop( stack );
                    // The shift count and the long value are popped, leaving one long.
                    SimStackPop( stack );
                    stack.Add( AbstractType.Long );
                    break;

                // -------------------------------------------------------
                // Float binary operations (pop 2, push float)
                // -------------------------------------------------------
                case OpcodeByteValue.FADD:
                case OpcodeByteValue.FSUB:
                case OpcodeByteValue.FMUL:
                case OpcodeByteValue.FDIV:
                case OpcodeByteValue.FREM:
                    SimStackPop( stack );
                    SimStackPop( stack );
                    stack.Add( AbstractType.Float );
                    break;

                // -------------------------------------------------------
                // Double binary operations (pop 2, push double)
                // -------------------------------------------------------
                case OpcodeByteValue.DADD:
                case OpcodeByteValue.DSUB:
                case OpcodeByteValue.DMUL:
                case OpcodeByteValue.DDIV:
                case OpcodeByteValue.DREM:
                    SimStackPop( stack );
                    SimStackPop( stack );
                    stack.Add( AbstractType.Double );
                    break;

                // -------------------------------------------------------
                // Comparison operations: lcmp(pop2 long push 1 int), fcmp*, dcmp*
                // -------------------------------------------------------
                case OpcodeByteValue.LCMP:
                    SimStackPop( stack );
                    SimStackPop( stack );
                    // Comparisons of longs, floats or doubles pop two entries and push one int.
                    stack.Add( AbstractType.Integer );
                    break;
                case OpcodeByteValue.FCMPL:
                case OpcodeByteValue.FCMPG:
                    SimStackPop( stack );
                    SimStackPop( stack );
                    stack.Add( AbstractType.Integer );
                    break;
                case OpcodeByteValue.DCMPL:
                case OpcodeByteValue.DCMPG:
                    SimStackPop( stack );
                    SimStackPop( stack );
                    stack.Add( AbstractType.Integer );
                    break;

                // -------------------------------------------------------
                // Unary null/non-null checks (pop 1, no value)
                // -------------------------------------------------------
                case OpcodeByteValue.IFNULL:
                case OpcodeByteValue.IFNONNULL:
                    SimStackPop( stack );
                    break;

                // -------------------------------------------------------
                // LDC / LDC_W / LDC2_W (push constant)
                // LDC  = int, float, or string constant
                // LDC_W = same but wide index
                // LDC2_W = long or double constant (wide)
                // -------------------------------------------------------
                case OpcodeByteValue.LDC:
                case OpcodeByteValue.LDC_W:
                case OpcodeByteValue.LDC2_W:
                    // Without an argument nothing is pushed.
                    if ( op.Arguments != null && op.Arguments.Count > 0 )
                    {
                        // A class constant loads the java/lang/Class object, not an instance of the class it names.
                        stack.Add( ClassEditor.GetConstant( op.Arguments[ 0 ].Value ) is ClassPoolEntry ? AbstractType.Define( "java/lang/Class" ) : AbstractType.Define( ClassEditor, op.Arguments[ 0 ], false ) );
                    }

                    break;

                // -------------------------------------------------------
                // Additional local variable stores: long, float, double
                // (ISTORE variants and ASTORE variants handled above)
                // -------------------------------------------------------
                case OpcodeByteValue.LSTORE_0:
                    SimStackPop( stack );
                    // A long store also sets the following slot to Top inside SimLocalSet.
                    SimLocalSet( locals, 0, AbstractType.Long );
                    break;
                case OpcodeByteValue.LSTORE_1:
                    SimStackPop( stack );
                    SimLocalSet( locals, 1, AbstractType.Long );
                    break;
                case OpcodeByteValue.LSTORE_2:
                    SimStackPop( stack );
                    SimLocalSet( locals, 2, AbstractType.Long );
                    break;
                case OpcodeByteValue.LSTORE_3:
                    SimStackPop( stack );
                    SimLocalSet( locals, 3, AbstractType.Long );
                    break;
                case OpcodeByteValue.LSTORE:
                {
                    // As with the other generic stores, a missing argument means slot 0.
                    int slot = op.Arguments != null && op.Arguments.Count > 0 ? op.Arguments[ 0 ].Value : 0;
                    SimStackPop( stack );
                    SimLocalSet( locals, slot, AbstractType.Long );
                    break;
                }
                case OpcodeByteValue.FSTORE_0:
                    SimStackPop( stack );
                    SimLocalSet( locals, 0, AbstractType.Float );
                    break;
                case OpcodeByteValue.FSTORE_1:
                    SimStackPop( stack );
                    SimLocalSet( locals, 1, AbstractType.Float );
                    break;
                case OpcodeByteValue.FSTORE_2:
                    SimStackPop( stack );
                    SimLocalSet( locals, 2, AbstractType.Float );
                    break;
                case OpcodeByteValue.FSTORE_3:
                    SimStackPop( stack );
                    SimLocalSet( locals, 3, AbstractType.Float );
                    break;
                case OpcodeByteValue.FSTORE:
                {
                    int slot = op.Arguments != null && op.Arguments.Count > 0 ? op.Arguments[ 0 ].Value : 0;
                    SimStackPop( stack );
                    SimLocalSet( locals, slot, AbstractType.Float );
                    break;
                }
                case OpcodeByteValue.DSTORE_0:
                    SimStackPop( stack );
                    // A double store also takes the following slot, as with long.
                    SimLocalSet( locals, 0, AbstractType.Double );
                    break;
                case OpcodeByteValue.DSTORE_1:
                    SimStackPop( stack );
                    SimLocalSet( locals, 1, AbstractType.Double );
                    break;
                case OpcodeByteValue.DSTORE_2:
                    SimStackPop( stack );
                    SimLocalSet( locals, 2, AbstractType.Double );
                    break;
                case OpcodeByteValue.DSTORE_3:
                    SimStackPop( stack );
                    SimLocalSet( locals, 3, AbstractType.Double );
                    break;
                case OpcodeByteValue.DSTORE:
                {
                    int slot = op.Arguments != null && op.Arguments.Count > 0 ? op.Arguments[ 0 ].Value : 0;
                    SimStackPop( stack );
                    SimLocalSet( locals, slot, AbstractType.Double );
                    break;
                }

                // -------------------------------------------------------
                // NEW (push object reference)
                // -------------------------------------------------------
                case OpcodeByteValue.NEW:
                    if ( op.Arguments != null && op.Arguments.Count > 0 )
                    {
                        // Uninitialized until its constructor runs, named by the offset of this new
                        AbstractType created = AbstractType.Define( ClassEditor, op.Arguments[ 0 ], false );
                        // The entry stays distinct from any initialized type, so it is replaced
                        // only when a constructor is invoked on it.
                        created.Category = ByteCodeVerificationCategory.Uninitialized;
                        // The offset is the program counter of this new opcode, which is how the
                        // frame names this uninitialized value.
                        created.Offset = (ushort) op.PC;
                        // Marking it resolved keeps frame emission from treating it as a class
                        // type needing a pool index.
                        created.Resolved = true;
                        stack.Add( created );
                    }

                    break;

                // -------------------------------------------------------
                // DUP (duplicate top stack entry, cat-1 only)
                // -------------------------------------------------------
                case OpcodeByteValue.DUP:
                    if ( stack.Count > 0 )
                    {
                        // The same type object is pushed again, so a later constructor call can
                        // find and replace both copies.
                        stack.Add( stack[ stack.Count - 1 ] );
                    }

                    break;

                // -------------------------------------------------------
                // SWAP (swap top two cat-1 entries)
                // -------------------------------------------------------
                case OpcodeByteValue.SWAP:
                {
                    // On a stack shorter than two, the missing entries come back as Top and are
                    // pushed.
                    AbstractType b = SimStackPopReturn( stack );
                    AbstractType a = SimStackPopReturn( stack );

                    stack.Add( b );
                    stack.Add( a );

                    break;
                }

                // -------------------------------------------------------
                // DUP2 (duplicate top 2 cat-1 or 1 cat-2 entry)
                // -------------------------------------------------------
                case OpcodeByteValue.DUP2:
                {
                    // The cat-2 test compares against the shared Long and Double types; one such
                    // entry is duplicated alone, otherwise the top two are.
                    bool topIsCat2 = stack.Count > 0 &&
                        ( stack[ stack.Count - 1 ] == AbstractType.Long || stack[ stack.Count - 1 ] == AbstractType.Double );

                    if ( topIsCat2 )
                    {
                        stack.Add( stack[ stack.Count - 1 ] );
                    }
                    else if ( stack.Count > 1 )
                    {
                        AbstractType t1 = stack[ stack.Count - 1 ];
                        AbstractType t2 = stack[ stack.Count - 2 ];

                        stack.Add( t2 );
                        stack.Add( t1 );
                    }

                    break;
                }

                // -------------------------------------------------------
                // DUP_X1 (duplicate top cat-1, insert 2 items below)
                // -------------------------------------------------------
                case OpcodeByteValue.DUP_X1:
                {
                    // For example, stack [A, B] becomes [B, A, B]; with fewer than two entries
                    // nothing changes.
                    if ( stack.Count > 1 )
                    {
                        AbstractType t1 = SimStackPopReturn( stack );
                        AbstractType t2 = SimStackPopReturn( stack );

                        stack.Add( t1 );
                        stack.Add( t2 );
                        stack.Add( t1 );
                    }

                    break;
                }

                // -------------------------------------------------------
                // DUP_X2 (duplicate top cat-1, insert 2 or 3 items below)
                // -------------------------------------------------------
                case OpcodeByteValue.DUP_X2:
                {
                    if ( stack.Count > 1 )
                    {
                        AbstractType t1 = stack[ stack.Count - 1 ];
                        AbstractType t2 = stack[ stack.Count - 2 ];

                        // For example, [A(long), B] becomes [B, A, B], and [A, B, C] with cat-1
                        // entries becomes [C, A, B, C].
                        if ( t2 == AbstractType.Long || t2 == AbstractType.Double )
                        {
                            SimStackPop( stack );
                            SimStackPop( stack );
                            stack.Add( t1 );
                            stack.Add( t2 );
                            stack.Add( t1 );
                        }
                        else if ( stack.Count > 2 )
                        {
                            AbstractType t3 = stack[ stack.Count - 3 ];
                            SimStackPop( stack );
                            SimStackPop( stack );
                            SimStackPop( stack );

                            stack.Add( t1 );
                            stack.Add( t3 );
                            stack.Add( t2 );
                            stack.Add( t1 );
                        }
                    }

                    break;
                }

                // -------------------------------------------------------
                // DUP2_X1 (duplicate top cat-2 or cat-1 pair, insert below)
                // -------------------------------------------------------
                case OpcodeByteValue.DUP2_X1:
                {
                    if ( stack.Count > 1 )
                    {
                        AbstractType t1 = stack[ stack.Count - 1 ];

                        // For example, [A, B(long)] becomes [B, A, B].
                        if ( t1 == AbstractType.Long || t1 == AbstractType.Double )
                        {
                            AbstractType t2 = stack[ stack.Count - 2 ];
                            SimStackPop( stack );
                            SimStackPop( stack );

                            stack.Add( t1 );
                            stack.Add( t2 );
                            stack.Add( t1 );
                        }
                        else if ( stack.Count > 2 )
                        {
                            // For example, [A, B, C] with cat-1 entries becomes [B, C, A, B, C].
                            AbstractType t2 = stack[ stack.Count - 2 ];
                            AbstractType t3 = stack[ stack.Count - 3 ];

                            SimStackPop( stack );
                            SimStackPop( stack );
                            SimStackPop( stack );

                            stack.Add( t2 );
                            stack.Add( t1 );
                        
                            stack.Add( t3 );
                            stack.Add( t2 );
                            stack.Add( t1 );
                        }
                    }

                    break;
                }

                // -------------------------------------------------------
                // DUP2_X2 (duplicate top cat-2 or cat-1 pair, insert 2 or 3 items below)
                // -------------------------------------------------------
                case OpcodeByteValue.DUP2_X2:
                {
                    if ( stack.Count > 1 )
                    {
                        AbstractType t1 = stack[ stack.Count - 1 ];
                        bool t1IsCat2 = t1 == AbstractType.Long || t1 == AbstractType.Double;
                        AbstractType t2 = stack[ stack.Count - 2 ];
                        bool t2IsCat2 = t2 == AbstractType.Long || t2 == AbstractType.Double;

                        // For example, [A(long), B(long)] becomes [B, A, B].
                        if ( t1IsCat2 && t2IsCat2 )
                        {
                            SimStackPop( stack );
                            SimStackPop( stack );

                            stack.Add( t1 );
                            stack.Add( t2 );
                            stack.Add( t1 );
                        }
                        else if ( t1IsCat2 && !t2IsCat2 && stack.Count > 2 )
                        {
                            // For example, [A, B, C(long)] becomes [C, A, B, C].
                            AbstractType t3 = stack[ stack.Count - 3 ];
                            SimStackPop( stack );
                            SimStackPop( stack );
                            SimStackPop( stack );

                            stack.Add( t1 );
                            stack.Add( t3 );
                            stack.Add( t2 );
                            stack.Add( t1 );
                        }
                        else if ( !t1IsCat2 && !t2IsCat2 && stack.Count > 2 )
                        {
                            AbstractType t3 = stack[ stack.Count - 3 ];
                            bool t3IsCat2 = t3 == AbstractType.Long || t3 == AbstractType.Double;

                            // For example, [A(long), B, C] becomes [B, C, A, B, C].
                            if ( t3IsCat2 )
                            {
                                SimStackPop( stack );
                                SimStackPop( stack );
                                SimStackPop( stack );

                                stack.Add( t2 );
                                stack.Add( t1 );
                                stack.Add( t3 );
                                stack.Add( t2 );
                                stack.Add( t1 );
                            }
                            else if ( stack.Count > 3 )
                            {
                                // For example, [A, B, C, D] with cat-1 entries becomes [C, D, A,
                                // B, C, D]. A cat-1 top over a cat-2 second entry matches none of
                                // the branches and leaves the stack unchanged.
                                AbstractType t4 = stack[ stack.Count - 4 ];
                                SimStackPop( stack );
                                SimStackPop( stack );
                                SimStackPop( stack );
                                SimStackPop( stack );

                                stack.Add( t2 );
                                stack.Add( t1 );
                                stack.Add( t4 );
                                stack.Add( t3 );
                                stack.Add( t2 );
                                stack.Add( t1 );
                            }
                        }
                    }

                    break;
                }

                // -------------------------------------------------------
                // NEWARRAY (pop count Integer, push primitive array type)
                // -------------------------------------------------------
                case OpcodeByteValue.NEWARRAY:
                {
                    if ( op.Arguments != null && op.Arguments.Count > 0 )
                    {
                        byte typeCode = (byte) op.Arguments[ 0 ].Value;
                        string elemDescriptor = NewarrayElementDescriptor( typeCode );

                        string arrayDescriptor = "[" + elemDescriptor;

                        // The count is popped before the array type is pushed.
                        SimStackPop( stack );
                        stack.Add( AbstractType.Define( new ClassFileBaseDescriptor( arrayDescriptor ) ) );
                    }

                    break;
                }

                // -------------------------------------------------------
                // ANEWARRAY (pop count, push object array of referenced class)
                // -------------------------------------------------------
                case OpcodeByteValue.ANEWARRAY:
                {
                    if ( op.Arguments != null && op.Arguments.Count > 0 )
                    {
                        // The constant named by the argument must be a class constant, since it is
                        // cast to ClassPoolEntry.
                        string classInternal = ( (ClassPoolEntry) ClassEditor.GetConstant( op.Arguments[ 0 ].Value ) ).InternalClassName;

                        string arrayDescriptor = classInternal.StartsWith( "[" ) ? "[" + classInternal : "[L" + classInternal + ";";

                        SimStackPop( stack );

                        stack.Add( AbstractType.Define( new ClassFileBaseDescriptor( arrayDescriptor ) ) );
                    }
                    break;
                }

                // -------------------------------------------------------
                // MULTIANEWARRAY (pop N counts, push array type)
                // -------------------------------------------------------
                case OpcodeByteValue.MULTIANEWARRAY:
                {
                    if ( op.Arguments != null && op.Arguments.Count > 1 )
                    {
                        // args: cp_index (2 bytes), dimensions (1 byte)
                        var    cpe   = (ClassPoolEntry) ClassEditor.GetConstant( op.Arguments[ 0 ].Value );
                        // The second argument is the number of dimension counts taken from the
                        // stack.
                        int    dims  = op.Arguments[ 1 ].Value;

                        for ( int d = 0; d < dims; d++ )
                        {
                            SimStackPop( stack );
                        }

                        // The class constant already names the full array type, for example [[I,
                        // so it is used as the descriptor directly.
                        stack.Add( AbstractType.Define( new ClassFileBaseDescriptor( cpe.InternalClassName ) ) );
                    }

                    break;
                }

                // -------------------------------------------------------
                // Array loads: (arrayref, index) -> value
                // -------------------------------------------------------
                case OpcodeByteValue.IALOAD:
                case OpcodeByteValue.BALOAD:
                case OpcodeByteValue.CALOAD:
                case OpcodeByteValue.SALOAD:
                    // Array loads pop the index and the array reference, then push the element
                    // type named by the opcode.
                    SimStackPop( stack ); SimStackPop( stack );
                    stack.Add( AbstractType.Integer );
                    break;
                case OpcodeByteValue.LALOAD:
                    SimStackPop( stack ); SimStackPop( stack );
                    stack.Add( AbstractType.Long );
                    break;
                case OpcodeByteValue.FALOAD:
                    SimStackPop( stack ); SimStackPop( stack );
                    stack.Add( AbstractType.Float );
                    break;
                case OpcodeByteValue.DALOAD:
                    SimStackPop( stack ); SimStackPop( stack );
                    stack.Add( AbstractType.Double );
                    break;
                case OpcodeByteValue.AALOAD:
                {
                    SimStackPop( stack ); // index
                    // The array reference is kept so its element type can be derived.
                    AbstractType arrayRef = SimStackPopReturn( stack );
                    // The element type comes from stripping one leading '['. For example, "[[I"
                    // gives "[I". Untyped arrays give java/lang/Object. Array types made from a
                    // class constant (checkcast, anewarray) carry the name without ArrayKind.
                    if ( arrayRef.ClassName != null &&
                         arrayRef.ClassName.StartsWith( "[" ) )
                    {
                        // Strip one dimension to get declared element type
                        // e.g. "[Ljava/lang/String;" -> "Ljava/lang/String;"
                        string elemDescriptor = arrayRef.ClassName.Substring( 1 );
                        // The stripped descriptor, for example Ljava/lang/String;, is turned into
                        // a type through ClassFileBaseDescriptor.
                        stack.Add( AbstractType.Define( new ClassFileBaseDescriptor( elemDescriptor ) ) );
                    }
                    else
                    {
                        stack.Add( AbstractType.Define( "java/lang/Object" ) );
                    }
                    break;
                }

                // -------------------------------------------------------
                // Array stores: pop 3 (no push)
                // -------------------------------------------------------
                case OpcodeByteValue.IASTORE:
                case OpcodeByteValue.LASTORE:
                case OpcodeByteValue.FASTORE:
                case OpcodeByteValue.DASTORE:
                case OpcodeByteValue.AASTORE:
                case OpcodeByteValue.BASTORE:
                case OpcodeByteValue.CASTORE:
                case OpcodeByteValue.SASTORE:
                    // Array stores pop the value, the index and the array reference.
                    SimStackPop( stack ); SimStackPop( stack ); SimStackPop( stack );
                    break;

                // -------------------------------------------------------
                // Return instructions: clear the stack (method exits)
                // -------------------------------------------------------
                case OpcodeByteValue.IRETURN:
                case OpcodeByteValue.LRETURN:
                case OpcodeByteValue.FRETURN:
                case OpcodeByteValue.DRETURN:
                case OpcodeByteValue.ARETURN:
                case OpcodeByteValue.RETURN:
                case OpcodeByteValue.ATHROW:
                    // Returns and athrow leave an empty stack; the dead-code flag set afterwards
                    // keeps this state from reaching any destination.
                    stack.Clear();
                    break;

                // -------------------------------------------------------
                // Switch instructions: pop the index value
                // -------------------------------------------------------
                case OpcodeByteValue.TABLESWITCH:
                case OpcodeByteValue.LOOKUPSWITCH:
                    // Only the key is popped; each case destination then receives the remaining
                    // stack.
                    SimStackPop( stack );
                    break;

                // -------------------------------------------------------
                // Type checking / casting
                // -------------------------------------------------------
                case OpcodeByteValue.CHECKCAST:
                    if ( op.Arguments != null && op.Arguments.Count > 0 )
                    {
                        // The reference is replaced by the cast type; without an argument the
                        // stack is left as is.
                        SimStackPop( stack );
                        stack.Add( AbstractType.Define( ClassEditor, op.Arguments[ 0 ], false ) );
                    }
                    break;

                // -------------------------------------------------------
                // Stack manipulation: POP
                // -------------------------------------------------------
                case OpcodeByteValue.POP:
                    SimStackPop( stack );
                    break;
                case OpcodeByteValue.POP2:
                {
                    bool isCat2 = stack.Count > 0 &&
                        ( stack[ stack.Count - 1 ] == AbstractType.Long || stack[ stack.Count - 1 ] == AbstractType.Double );

                    // A long or double on top is one entry, so pop2 removes only it; otherwise two
                    // cat-1 entries are removed.
                    if ( isCat2 )
                    {
                        SimStackPop( stack );
                    }
                    else
                    {
                        SimStackPop( stack ); SimStackPop( stack );
                    }

                    break;
                }

                // -------------------------------------------------------
                // instanceof (pop ref, push int)
                // -------------------------------------------------------
                case OpcodeByteValue.INSTANCEOF:
                    SimStackPop( stack );
                    // The tested reference is replaced by an int result.
                    stack.Add( AbstractType.Integer );
                    break;

                // -------------------------------------------------------
                // Monitor operations
                // -------------------------------------------------------
                case OpcodeByteValue.MONITORENTER:
                case OpcodeByteValue.MONITOREXIT:
                    // The monitor object is popped.
                    SimStackPop( stack );
                    break;

                // -------------------------------------------------------
                // NOP: no effect
                // -------------------------------------------------------
                case OpcodeByteValue.NOP:
                    break;

                // -------------------------------------------------------
                // All other opcodes (no stack/locals effect modeled)
                // -------------------------------------------------------
                default:
                    break;
            }
        }

        /// <summary>
        /// Simulates an invoke* instruction: pops the arguments + optional receiver, then pushes
        /// the return type (if not void).
        /// </summary>
        private void SimulateInvoke( Opcode op, List< AbstractType > locals, List< AbstractType > stack, bool isStatic )
        {
            // Without a constant pool argument nothing is popped or pushed.
            if ( op.Arguments == null || op.Arguments.Count == 0 )
            {
                return;
            }

            // Resolve the descriptor from the constant pool: Methodref or InterfaceMethodref
            PoolEntry cpe = ClassEditor.GetConstant( op.Arguments[ 0 ].Value );
            // Only method and interface method references give a descriptor; any other constant
            // leaves it null.
            string descriptor = null;

            if ( cpe is MethodReferencePoolEntry ) descriptor = ( (MethodReferencePoolEntry) cpe ).Type;
            else if ( cpe is InterfaceMethodReferencePoolEntry ) descriptor = ( (InterfaceMethodReferencePoolEntry) cpe ).Type;

            // Without a descriptor the stack is left unchanged.
            if ( string.IsNullOrEmpty( descriptor ) )
            {
                return;
            }

            ClassFileMethodDescriptor md = new ClassFileMethodDescriptor( descriptor );

            // Pop arguments (on top in reverse declaration order)
            foreach ( ClassFileMethodArgument _ in md.GetParameters() )
            {
                // One entry is popped per parameter, so a long or double argument removes a single
                // entry, matching how the stack is simulated.
                SimStackPop( stack );
            }

            // Pop receiver ('this') for instance methods; a constructor call initializes every copy
            // of the object a new made, or of a constructor's uninitialized 'this'
            if ( ! isStatic )
            {
                // An empty stack gives Top here, which is neither uninitialized category, so
                // nothing is replaced.
                AbstractType receiver = SimStackPopReturn( stack );
                if ( receiver.Category == ByteCodeVerificationCategory.Uninitialized || receiver.Category == ByteCodeVerificationCategory.UninitializedThis )
                {
                    foreach ( List< AbstractType > types in new[] { locals, stack } )
                    {
                        for ( int i = 0; i < types.Count; i++ )
                        {
                            // For example, after new X and dup, the stack holds two copies of the
                            // uninitialized X; invokespecial <init> pops one and the remaining
                            // copy, and any local holding it, becomes X.
                            if ( types[ i ] == receiver ) types[ i ] = AbstractType.Define( receiver.ClassName );
                        }
                    }
                }
            }

            // Push return value if non-void
            ClassFileBaseDescriptor ret = md.GetReturns();

            // Void calls push nothing; otherwise the declared return type is pushed.
            if ( ret.TypeCode != 'V' )
            {
                stack.Add( AbstractType.Define( ret ) );
            }
        }

        /// <summary>
        /// Simulates invokedynamic: pops the arguments of the call (not the bootstrap
        /// parameters stored elsewhere), then pushes the return type if it is non-void.
        /// </summary>
        private void SimulateInvokeDynamic( Opcode op, List< AbstractType > stack )
        {
            if ( op.Arguments == null || op.Arguments.Count == 0 )
            {
                return;
            }

            // The constant must be an invokedynamic entry; any other constant leaves the stack
            // unchanged.
            PoolEntry cpe = ClassEditor.GetConstant( op.Arguments[ 0 ].Value );

            if ( ! ( cpe is InvokeDynamicPoolEntry ) )
            {
                return;
            }

            NameAndTypePoolEntry nat = ( (InvokeDynamicPoolEntry) cpe ).NameAndType;

            if ( nat == null )
            {
                return;
            }

            ClassFileMethodDescriptor md = new ClassFileMethodDescriptor( nat.Type );

            // Only the descriptor's parameters are popped; there is no receiver.
            foreach ( ClassFileMethodArgument _ in md.GetParameters() )
            {
                SimStackPop( stack );
            }

            ClassFileBaseDescriptor ret = md.GetReturns();

            if ( ret.TypeCode != 'V' )
            {
                stack.Add( AbstractType.Define( ret ) );
            }
        }

        /// <summary>
        /// An empty stack is left as is instead of throwing, so unmodeled or mismatched sequences
        /// keep simulating.
        /// </summary>
        private void SimStackPop( List< AbstractType > stack )
        {
            if ( stack.Count > 0 )
            {
                stack.RemoveAt( stack.Count - 1 );
            }
        }

        /// <summary>
        /// Returns Top on an empty stack so callers always get a type to store or push.
        /// </summary>
        private AbstractType SimStackPopReturn( List< AbstractType > stack )
        {
            AbstractType t = AbstractType.Top;
            if ( stack.Count > 0 )
            {
                t = stack[ stack.Count - 1 ];
                stack.RemoveAt( stack.Count - 1 );
            }
            return t;
        }

        /// <summary>
        /// Pads the list with Top up to the slot, keeps long and double pairs consistent, and
        /// writes the type.
        /// </summary>
        private void SimLocalSet( List< AbstractType > locals, int slot, AbstractType at )
        {
            while ( locals.Count <= slot )
            {
                locals.Add( AbstractType.Top );
            }

            // A value stored over the second slot of a Long or Double leaves only its first slot,
            // which turns Top; the Top filler set below for a Long or Double is no such store.
            if ( slot > 0 && at.Category != ByteCodeVerificationCategory.Top && ( locals[ slot - 1 ].Category == ByteCodeVerificationCategory.Long || locals[ slot - 1 ].Category == ByteCodeVerificationCategory.Double ) )
            {
                // For example, locals [Long, Top] after an int store into slot 1 become [Top,
                // Integer].
                locals[ slot - 1 ] = AbstractType.Top;
            }

            // The store overwrites whatever the slot held, including an earlier Top filler.
            locals[ slot ] = at;

            // A Long or Double also takes the next slot, which then holds the Top filler.
            if ( at.Category == ByteCodeVerificationCategory.Long || at.Category == ByteCodeVerificationCategory.Double )
            {
                // For example, storing a long into slot 3 of a two-slot list pads it and gives [a,
                // b, Top, Long, Top].
                SimLocalSet( locals, slot + 1, AbstractType.Top );
            }
        }

        /// <summary>
        /// Returns the JVM descriptor character(s) for a primitive array type code
        /// used by the NEWARRAY instruction.
        /// </summary>
        private string NewarrayElementDescriptor( byte typeCode )
        {
            // The result is a single descriptor character appended after [ by NEWARRAY.
            string elemDesc = null;

            switch ( typeCode )
            {
                case BCEUtils.BOOLEAN_TYPE: elemDesc = "Z"; break;
                case BCEUtils.CHAR_TYPE: elemDesc = "C"; break;
                case BCEUtils.FLOAT_TYPE: elemDesc = "F"; break;
                case BCEUtils.DOUBLE_TYPE: elemDesc = "D"; break;
                case BCEUtils.BYTE_TYPE: elemDesc = "B"; break;
                case BCEUtils.SHORT_TYPE: elemDesc = "S"; break;
                case BCEUtils.INT_TYPE: elemDesc = "I"; break;
                case BCEUtils.LONG_TYPE: elemDesc = "J"; break;
                // Unknown codes are treated as int, giving [I.
                default: elemDesc = "I"; break;  // fallback
            }

            return elemDesc;
        }

        /// <summary>
        /// Resolves a verification type in place when it is unresolved and has a class name,
        /// finding or adding a class constant. AddEntry calls it on every frame entry.
        /// </summary>
        public void ResolveType( VerificationType vtype )
        {
            ushort cpIdx = 0;
            string classIntName = null;

            if ( ! vtype.Resolved && ! string.IsNullOrWhiteSpace( vtype.ClassName ) )
            {
                classIntName = BCEUtils.InternalClassName( vtype.ClassName );

                // As in CreateResolvedVerificationType, an index of 0 means the class has no
                // constant yet.
                cpIdx = ClassEditor.IndexOfClassConstant( classIntName );

                if ( cpIdx != 0 )
                {
                    vtype.Index = cpIdx;
                    vtype.Resolved = true;
                    vtype.Category = ByteCodeVerificationCategory.Object;
                }
                else
                {
                    ClassPoolEntry cpe = new ClassPoolEntry();
                    cpe.ClassName = vtype.ClassName;
                    // The new constant's index is stored, so later lookups for the same name find
                    // it through IndexOfClassConstant.
                    cpIdx = (ushort) ClassEditor.AddConstant( cpe );
                    vtype.Index = cpIdx;
                    vtype.Resolved = true;
                    vtype.Category = ByteCodeVerificationCategory.Object;
                }
            }
        }
    }
}
