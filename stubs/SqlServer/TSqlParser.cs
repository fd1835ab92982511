// SQL Server stand-in, T-SQL engine: recursive-descent parser of a batch into statements (TSqlAst.cs).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SqlServerStandIn
{
    /// <summary>
    /// Turns the text of a T-SQL batch into statement and expression trees by recursive descent
    /// over the token list from Lexer.Lex, with the index i as the single cursor that every helper
    /// reads and advances. ParseBatch loops over Statement, which dispatches on the leading
    /// keyword. Queries go through QueryExpr, QueryTerm and Sources. Expressions descend by
    /// precedence from Expr (OR) through AndE, NotE, Pred, Add, Mul and Unary to Primary. Syntax
    /// errors surface as TSqlException 102 naming the token at the cursor, and several clauses,
    /// such as hints and option lists, are read only to be skipped.
    /// </summary>
    sealed class Parser
    {
        readonly List<Tok> t; readonly string src; int i;
        public Parser(string text) { src = text; t = Lexer.Lex(text); }

        static readonly HashSet<string> Reserved = new(StringComparer.OrdinalIgnoreCase)
        {
            "FROM","WHERE","GROUP","ORDER","HAVING","UNION","EXCEPT","INTERSECT","INTO","ON","JOIN","INNER","LEFT","RIGHT","FULL",
            "CROSS","OUTER","AS","AND","OR","NOT","SELECT","INSERT","UPDATE","DELETE","SET","DECLARE","IF","ELSE","WHILE","BEGIN",
            "END","EXEC","EXECUTE","RETURN","PRINT","CREATE","ALTER","DROP","TRUNCATE","WITH","USE","COMMIT","ROLLBACK","BREAK",
            "CONTINUE","RAISERROR","THROW","OPTION","FOR","GO","WHEN","THEN","CASE","IS","IN","LIKE","BETWEEN","NULL","VALUES",
            "COLLATE","ASC","DESC","BY","DISTINCT","TOP","OUTPUT","SAVE","GOTO","OVER","APPLY","PIVOT","DEFAULT","ESCAPE"
        };
        static readonly HashSet<string> StmtStart = new(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT","INSERT","UPDATE","DELETE","DECLARE","SET","IF","WHILE","BEGIN","END","ELSE","RETURN","EXEC","EXECUTE","PRINT",
            "CREATE","ALTER","DROP","TRUNCATE","COMMIT","ROLLBACK","BREAK","CONTINUE","WITH","RAISERROR","THROW","USE","SAVE","GO"
        };

        // ---- token helpers
        Tok P => t[i];
        Tok Pk(int n = 1) => t[Math.Min(i + n, t.Count - 1)];
        bool Kw(string k, int off = 0) { var x = Pk(off); return x.K == TK.Ident && x.S.Equals(k, StringComparison.OrdinalIgnoreCase); }
        bool AcceptKw(string k) { if (!Kw(k)) return false; i++; return true; }
        void ExpectKw(string k) { if (!AcceptKw(k)) throw Err(); }
        bool Op(string o, int off = 0) { var x = Pk(off); return x.K == TK.Op && x.S == o; }
        bool AcceptOp(string o) { if (!Op(o)) return false; i++; return true; }
        void ExpectOp(string o) { if (!AcceptOp(o)) throw Err(); }
        Exception Err() => P.K == TK.End ? new TSqlException(102, "Incorrect syntax near the end of the batch.")
            : new TSqlException(102, $"Incorrect syntax near '{(P.K == TK.Str ? P.S : src.Substring(P.Pos, P.End - P.Pos))}'.");
        bool IsName(int off = 0) { var x = Pk(off); return x.K == TK.QIdent || (x.K == TK.Ident && !Reserved.Contains(x.S)); }
        string Name() { if (P.K is TK.Ident or TK.QIdent) return t[i++].S; throw Err(); }
        bool AtStmtEnd => P.K == TK.End || Op(";") || (P.K == TK.Ident && StmtStart.Contains(P.S));

        List<string> MultiName()
        {
            var l = new List<string> { Name() };
            while (Op("."))
            {
                i++;
                while (Op(".")) { i++; l.Add("dbo"); }
                l.Add(Name());
            }
            return l;
        }

        // ---- batch and statements
        public List<Stmt> ParseBatch()
        {
            var l = new List<Stmt>();
            while (true) { while (AcceptOp(";")) { } if (P.K == TK.End) return l; l.Add(Statement()); }
        }

        Stmt Statement()
        {
            while (AcceptOp(";")) { }
            if (Op("(") && Kw("SELECT", 1)) return new SelectStmt { Q = QueryExpr() };
            if (P.K != TK.Ident) throw Err();
            switch (P.S.ToUpperInvariant())
            {
                case "SELECT": return new SelectStmt { Q = QueryExpr() };
                case "INSERT": return Insert();
                case "UPDATE": return Update();
                case "DELETE": return Delete();
                case "DECLARE": return Declare();
                case "SET": return SetStmt();
                case "IF":
                    {
                        i++; var s = new IfStmt { Cond = Expr() }; s.Then = Statement();
                        int save = i; while (AcceptOp(";")) { }
                        if (AcceptKw("ELSE")) s.Else = Statement(); else i = save;
                        return s;
                    }
                case "WHILE": { i++; var w = new WhileStmt { Cond = Expr() }; w.Body = Statement(); return w; }
                case "BEGIN":
                    i++;
                    // BEGIN DISTRIBUTED TRAN yields the same plain BEGIN statement and the
                    // transaction name is dropped, whereas SQL Server starts a distributed
                    // transaction.
                    if (Kw("TRAN") || Kw("TRANSACTION") || Kw("DISTRIBUTED")) { AcceptKw("DISTRIBUTED"); i++; OptName(); return new TranStmt { Kind = "BEGIN" }; }
                    if (AcceptKw("TRY"))
                    {
                        var ts = new TryStmt { Try = Block() }; ExpectKw("TRY"); ExpectKw("BEGIN"); ExpectKw("CATCH");
                        ts.Catch = Block(); ExpectKw("CATCH"); return ts;
                    }
                    return new BlockStmt { Body = Block() };
                case "RETURN": i++; return new ReturnStmt { E = AtStmtEnd ? null : Expr() };
                case "BREAK": case "CONTINUE": return new FlowStmt { Kind = t[i++].S.ToUpperInvariant() };
                case "EXEC": case "EXECUTE": i++; return Exec();
                case "PRINT": i++; return new PrintStmt { E = Expr() };
                case "RAISERROR":
                    {
                        i++; ExpectOp("("); var r = new RaiseStmt { Msg = Expr() };
                        if (AcceptOp(",")) r.Severity = Expr();
                        while (AcceptOp(",")) Expr();
                        ExpectOp(")");
                        if (AcceptKw("WITH")) { do Name(); while (AcceptOp(",")); }
                        return r;
                    }
                case "THROW":
                    {
                        // THROW's state is parsed and dropped, and the error number is kept only
                        // when written as an integer literal, whereas SQL Server also takes a
                        // variable for the number and reports the given state.
                        i++; var n = Expr(); ExpectOp(","); var r = new RaiseStmt { Msg = Expr() }; ExpectOp(","); Expr();
                        if (n is Lit { V: long ln }) r.Number = (int)ln;
                        return r;
                    }
                case "COMMIT": case "ROLLBACK": case "SAVE":
                    {
                        var k = t[i++].S.ToUpperInvariant();
                        if (AcceptKw("TRAN") || AcceptKw("TRANSACTION") || AcceptKw("WORK")) { }
                        // The transaction or savepoint name is discarded, so SAVE TRAN s and
                        // ROLLBACK TRAN s carry no name, whereas in SQL Server rolling back to a
                        // named savepoint undoes only the work done after it.
                        OptName(); return new TranStmt { Kind = k };
                    }
                // USE is accepted and does nothing in this stub, whereas SQL Server switches the
                // current database.
                case "USE": i++; MultiName(); return new NoopStmt();
                case "CREATE": case "ALTER": return Create();
                case "DROP": return Drop();
                case "TRUNCATE": i++; ExpectKw("TABLE"); return new TruncateStmt { Table = MultiName() };
                // GO is accepted as an empty statement, whereas SQL Server itself does not
                // recognise GO, which is a batch separator for client tools.
                case "GO": i++; return new NoopStmt();
            }
            // A statement that begins with WITH (a common table expression) or with any keyword
            // not handled above ends in a syntax error here, while SQL Server accepts CTEs.
            throw Err();
        }

        void OptName() { if ((P.K == TK.Ident && !StmtStart.Contains(P.S)) || P.K is TK.QIdent or TK.Var) i++; }

        List<Stmt> Block()
        {
            var l = new List<Stmt>();
            while (true)
            {
                while (AcceptOp(";")) { }
                if (AcceptKw("END")) return l;
                if (P.K == TK.End) throw Err();
                l.Add(Statement());
            }
        }

        Stmt Insert()
        {
            i++; AcceptKw("INTO");
            var s = new InsertStmt { Table = P.K == TK.Var ? new List<string> { t[i++].S } : MultiName() };
            if (AcceptKw("WITH")) SkipParens();
            if (Op("(") && !Kw("SELECT", 1))
            {
                i++; s.Cols = new List<string>();
                do s.Cols.Add(MultiName()[^1]); while (AcceptOp(","));
                ExpectOp(")");
            }
            if (AcceptKw("VALUES"))
            {
                s.Values = new List<List<Expr>>();
                do { ExpectOp("("); var row = new List<Expr>(); do row.Add(Expr()); while (AcceptOp(",")); ExpectOp(")"); s.Values.Add(row); }
                while (AcceptOp(","));
            }
            else if (AcceptKw("DEFAULT")) { ExpectKw("VALUES"); s.DefaultValues = true; }
            else if (Kw("EXEC") || Kw("EXECUTE")) { i++; s.Exec = Exec(); }
            else s.Sel = QueryExpr();
            return s;
        }

        Expr? TopClause()
        {
            if (!AcceptKw("TOP")) return null;
            Expr e;
            if (AcceptOp("(")) { e = Expr(); ExpectOp(")"); } else e = Primary();
            // PERCENT and WITH TIES are consumed but not recorded, so TOP 10 PERCENT gives the
            // same node as TOP 10, unlike SQL Server, which returns that share of the rows and
            // adds ties on the last ORDER BY value.
            AcceptKw("PERCENT");
            if (Kw("WITH") && Kw("TIES", 1)) i += 2;
            return e;
        }

        Stmt Update()
        {
            i++; var s = new UpdateStmt { Top = TopClause() };
            s.Table = P.K == TK.Var ? new List<string> { t[i++].S } : MultiName();
            if (AcceptKw("WITH")) SkipParens();
            ExpectKw("SET");
            do
            {
                List<string> col = P.K == TK.Var ? new List<string> { t[i++].S } : MultiName();
                string op = "=";
                if (P.K == TK.Op && P.S.Length == 2 && P.S[1] == '=' && "+-*/".Contains(P.S[0])) op = t[i++].S; else ExpectOp("=");
                s.Sets.Add((col, op, Expr()));
            } while (AcceptOp(","));
            if (AcceptKw("FROM")) s.From = Sources();
            if (AcceptKw("WHERE")) s.Where = Expr();
            return s;
        }

        Stmt Delete()
        {
            i++; var s = new DeleteStmt { Top = TopClause() };
            AcceptKw("FROM");
            s.Table = P.K == TK.Var ? new List<string> { t[i++].S } : MultiName();
            if (IsName() && !Kw("FROM") && !Kw("WHERE")) i++;   // alias of the target
            if (AcceptKw("FROM")) s.From = Sources();
            if (AcceptKw("WHERE")) s.Where = Expr();
            return s;
        }

        Stmt Declare()
        {
            i++; var d = new DeclareStmt();
            do
            {
                if (P.K != TK.Var) throw Err();
                var v = new VarDecl { Name = t[i++].S };
                AcceptKw("AS");
                if (AcceptKw("TABLE"))
                {
                    var ct = new CreateTableStmt(); TableBody(ct);
                    v.TableCols = ct.Cols; if (ct.PKey.Count > 0) v.Keys.Add(ct.PKey); v.Keys.AddRange(ct.Uniques);
                }
                else
                {
                    if (Kw("CURSOR")) throw new TSqlException(102, "Cursors are not supported by this server.");
                    v.T = TypeName().WithDefaultLen(1);
                    if (AcceptOp("=")) v.Init = Expr();
                }
                d.Vars.Add(v);
            } while (AcceptOp(","));
            return d;
        }

        Stmt SetStmt()
        {
            i++;
            if (P.K == TK.Var)
            {
                var s = new SetVarStmt { Name = t[i++].S };
                if (P.K == TK.Op && P.S.Length == 2 && P.S[1] == '=' && "+-*/%".Contains(P.S[0])) s.Op = t[i++].S; else ExpectOp("=");
                s.E = Expr(); return s;
            }
            var o = new SetOptStmt();
            var first = Name(); o.Words.Add(first.ToUpperInvariant());
            switch (first.ToUpperInvariant())
            {
                case "DATEFORMAT": case "LANGUAGE": case "DATEFIRST": case "ROWCOUNT": case "TEXTSIZE": case "LOCK_TIMEOUT": case "DEADLOCK_PRIORITY":
                    o.Words.Add(P.K == TK.Num ? t[i++].S : P.K == TK.Var ? t[i++].S : Name()); return o;
                // For SET TRANSACTION ISOLATION LEVEL only the word TRANSACTION is recorded and
                // the level words are skipped, whereas SQL Server changes the session's isolation
                // level.
                case "TRANSACTION":
                    while (P.K == TK.Ident && !Kw("SET") && !AtStmtEndWord()) i++;
                    return o;
            }
            while (AcceptOp(",") || (P.K is TK.Ident or TK.QIdent && !Kw("ON") && !Kw("OFF"))) { if (P.K is TK.Ident or TK.QIdent) o.Words.Add(MultiName()[^1].ToUpperInvariant()); }
            if (Kw("ON") || Kw("OFF")) o.Words.Add(t[i++].S.ToUpperInvariant()); else throw Err();
            return o;
        }
        bool AtStmtEndWord() => P.K == TK.Ident && StmtStart.Contains(P.S) && !Kw("SET") || P.K == TK.End;

        ExecStmt Exec()
        {
            var s = new ExecStmt();
            if (AcceptOp("(")) { s.Dynamic = Expr(); ExpectOp(")"); return s; }
            if (P.K == TK.Var && Op("=", 1)) { s.RetVar = t[i].S; i += 2; }
            s.Proc = MultiName();
            if (AtStmtEnd) return s;
            do
            {
                var a = new ExecArg();
                if (P.K == TK.Var && Op("=", 1)) { a.Name = t[i].S; i += 2; }
                if (AcceptKw("DEFAULT")) a.Default = true; else a.E = Expr();
                if (AcceptKw("OUTPUT") || AcceptKw("OUT")) a.Output = true;
                s.Args.Add(a);
            } while (AcceptOp(","));
            return s;
        }

        Stmt Create()
        {
            int start = P.Pos; bool alter = Kw("ALTER"); i++;
            if (AcceptKw("OR")) { ExpectKw("ALTER"); alter = true; }
            if (AcceptKw("TABLE"))
            {
                var ct = new CreateTableStmt { Name = MultiName() }; TableBody(ct);
                while (AcceptKw("ON") || AcceptKw("TEXTIMAGE_ON")) Name();
                ct.Text = src.Substring(start, t[i - 1].End - start); return ct;
            }
            if (AcceptKw("PROC") || AcceptKw("PROCEDURE"))
            {
                var r = new CreateRoutineStmt { Name = MultiName(), Alter = alter };
                if (AcceptOp(";")) { if (P.K == TK.Num) i++; }
                bool paren = AcceptOp("(");
                if (P.K == TK.Var) do r.Params.Add(ParamDecl()); while (AcceptOp(","));
                if (paren) ExpectOp(")");
                if (AcceptKw("WITH")) { do Name(); while (AcceptOp(",")); }
                if (AcceptKw("FOR")) ExpectKw("REPLICATION");
                ExpectKw("AS");
                r.Body = ParseBatch();
                r.Text = src.Substring(start); return r;
            }
            if (AcceptKw("FUNCTION"))
            {
                var r = new CreateRoutineStmt { IsFunction = true, Name = MultiName(), Alter = alter };
                ExpectOp("(");
                if (P.K == TK.Var) do r.Params.Add(ParamDecl()); while (AcceptOp(","));
                ExpectOp(")"); ExpectKw("RETURNS");
                if (Kw("TABLE") || P.K == TK.Var) throw new TSqlException(102, "Table-valued functions are not supported by this server.");
                r.Returns = TypeName().WithDefaultLen(1);
                if (AcceptKw("WITH")) { do Name(); while (AcceptOp(",")); }
                AcceptKw("AS");
                if (AcceptKw("BEGIN")) r.Body = Block(); else { ExpectKw("RETURN"); r.Body.Add(new ReturnStmt { E = Expr() }); }
                while (AcceptOp(";")) { }
                if (P.K != TK.End) throw Err();
                r.Text = src.Substring(start); return r;
            }
            // CREATE [UNIQUE] [CLUSTERED|NONCLUSTERED] INDEX ... : accepted and ignored
            while (AcceptKw("UNIQUE") || AcceptKw("CLUSTERED") || AcceptKw("NONCLUSTERED")) { }
            if (AcceptKw("INDEX"))
            {
                Name(); ExpectKw("ON"); MultiName(); SkipParens();
                if (AcceptKw("INCLUDE")) SkipParens();
                if (AcceptKw("WHERE")) Expr();
                if (AcceptKw("WITH")) SkipParens();
                if (AcceptKw("ON")) Name();
                return new NoopStmt();
            }
            throw Err();
        }

        ParamDef ParamDecl()
        {
            if (P.K != TK.Var) throw Err();
            var p = new ParamDef { Name = t[i++].S }; AcceptKw("AS");
            p.T = TypeName().WithDefaultLen(1);
            AcceptKw("VARYING");
            if (AcceptOp("=")) p.Default = Unary();
            while (true)
            {
                if (AcceptKw("OUTPUT") || AcceptKw("OUT")) p.Output = true;
                else if (!AcceptKw("READONLY")) break;
            }
            return p;
        }

        void TableBody(CreateTableStmt ct)
        {
            ExpectOp("(");
            do
            {
                if (Op(")")) break;
                if (AcceptKw("CONSTRAINT")) Name();
                if (AcceptKw("PRIMARY")) { ExpectKw("KEY"); AcceptKw("CLUSTERED"); AcceptKw("NONCLUSTERED"); ct.PKey = KeyCols(); IndexOpts(); continue; }
                if (AcceptKw("UNIQUE")) { AcceptKw("CLUSTERED"); AcceptKw("NONCLUSTERED"); ct.Uniques.Add(KeyCols()); IndexOpts(); continue; }
                // Foreign key and CHECK constraints are skipped without being stored in the table
                // definition, whereas SQL Server enforces them.
                if (AcceptKw("FOREIGN")) { ExpectKw("KEY"); SkipParens(); References(); continue; }
                if (AcceptKw("CHECK")) { SkipParens(); continue; }
                if (AcceptKw("INDEX")) { Name(); while (P.K != TK.End && !Op(",") && !Op(")")) { if (Op("(")) SkipParens(); else i++; } continue; }
                var c = new ColDef { Name = Name() };
                if (AcceptKw("AS")) throw new TSqlException(102, "Computed columns are not supported by this server.");
                c.T = TypeName().WithDefaultLen(1);
                while (!Op(",") && !Op(")"))
                {
                    if (AcceptKw("CONSTRAINT")) Name();
                    else if (AcceptKw("IDENTITY"))
                    {
                        c.Identity = true; c.NotNull = true;
                        // Only the IDENTITY seed is kept, falling back to 1 when it is not a
                        // literal, and the increment is parsed and dropped, whereas SQL Server
                        // steps each new value by it.
                        if (AcceptOp("(")) { c.Seed = (long)Convert.ToDouble(Unary() is Lit { V: var sv } ? sv : 1L, CultureInfo.InvariantCulture); ExpectOp(","); Unary(); ExpectOp(")"); }
                    }
                    else if (AcceptKw("NOT")) { if (AcceptKw("FOR")) ExpectKw("REPLICATION"); else { ExpectKw("NULL"); c.NotNull = true; } }
                    else if (AcceptKw("NULL")) { }
                    else if (AcceptKw("DEFAULT")) c.Default = Unary();
                    else if (AcceptKw("PRIMARY")) { ExpectKw("KEY"); AcceptKw("CLUSTERED"); AcceptKw("NONCLUSTERED"); c.PrimaryKey = true; c.NotNull = true; IndexOpts(); }
                    else if (AcceptKw("UNIQUE")) { AcceptKw("CLUSTERED"); AcceptKw("NONCLUSTERED"); c.Unique = true; IndexOpts(); }
                    else if (AcceptKw("COLLATE")) Name();
                    else if (AcceptKw("ROWGUIDCOL") || AcceptKw("SPARSE")) { }
                    else if (AcceptKw("CHECK")) SkipParens();
                    else if (AcceptKw("FOREIGN")) { ExpectKw("KEY"); References(); }
                    else if (Kw("REFERENCES")) References();
                    else throw Err();
                }
                ct.Cols.Add(c);
            } while (AcceptOp(","));
            ExpectOp(")");
        }

        List<string> KeyCols()
        {
            var l = new List<string>(); ExpectOp("(");
            do { l.Add(Name()); if (!AcceptKw("ASC")) AcceptKw("DESC"); } while (AcceptOp(","));
            ExpectOp(")"); return l;
        }
        void IndexOpts() { if (AcceptKw("WITH")) SkipParens(); if (AcceptKw("ON")) Name(); }
        void References()
        {
            ExpectKw("REFERENCES"); MultiName(); if (Op("(")) SkipParens();
            while (AcceptKw("ON")) { i++; if (AcceptKw("NO")) ExpectKw("ACTION"); else if (AcceptKw("SET")) i++; else i++; }
            if (AcceptKw("NOT")) { ExpectKw("FOR"); ExpectKw("REPLICATION"); }
        }
        void SkipParens()
        {
            ExpectOp("("); int depth = 1;
            while (depth > 0) { if (P.K == TK.End) throw Err(); if (Op("(")) depth++; else if (Op(")")) depth--; i++; }
        }

        Stmt Drop()
        {
            i++; var d = new DropStmt { Kind = Name().ToUpperInvariant() };
            if (d.Kind == "PROC") d.Kind = "PROCEDURE";
            if (AcceptKw("IF")) { ExpectKw("EXISTS"); d.IfExists = true; }
            do
            {
                d.Names.Add(MultiName());
                if (d.Kind == "INDEX" && AcceptKw("ON")) MultiName();
            } while (AcceptOp(","));
            return d;
        }

        public TT TypeName()
        {
            var parts = MultiName(); var name = parts[^1];
            if (name.Equals("double", StringComparison.OrdinalIgnoreCase)) AcceptKw("PRECISION");
            int a = 0, b = -1; bool max = false, args = false;
            if (AcceptOp("("))
            {
                args = true;
                if (AcceptKw("MAX")) max = true; else a = int.Parse(Num(), CultureInfo.InvariantCulture);
                if (AcceptOp(",")) b = int.Parse(Num(), CultureInfo.InvariantCulture);
                ExpectOp(")");
            }
            return TT.Make(name, a, b, max, args) ?? throw new TSqlException(2715, $"Column, parameter, or variable: Cannot find data type {name}.");
        }
        string Num() { if (P.K != TK.Num) throw Err(); return t[i++].S; }

        // ---- queries
        public Query QueryExpr()
        {
            var first = QueryTerm();
            Query q = first;
            if (Kw("UNION") || Kw("EXCEPT") || Kw("INTERSECT"))
            {
                var u = new Union(); u.Parts.Add(first);
                while (Kw("UNION") || Kw("EXCEPT") || Kw("INTERSECT"))
                {
                    var op = t[i++].S.ToUpperInvariant(); if (AcceptKw("ALL")) op += " ALL";
                    u.Ops.Add(op); u.Parts.Add(QueryTerm());
                }
                q = u;
            }
            if (Kw("ORDER") && Kw("BY", 1)) { i += 2; q.OrderBy = OrderList(); }
            if (AcceptKw("OPTION")) SkipParens();
            return q;
        }

        Select QueryTerm()
        {
            if (AcceptOp("("))
            {
                var inner = QueryExpr(); ExpectOp(")");
                if (inner is Select s0) return s0;
                var w = new Select { Items = { new SelItem { E = new Star() } } };
                w.From.Add(new DerivedSrc { Q = inner, Alias = "__u" }); return w;
            }
            ExpectKw("SELECT");
            var s = new Select();
            if (AcceptKw("DISTINCT")) s.Distinct = true; else AcceptKw("ALL");
            s.Top = TopClause();
            do s.Items.Add(SelectItem()); while (AcceptOp(","));
            if (AcceptKw("INTO")) s.Into = P.K == TK.Var ? throw Err() : MultiName();
            if (AcceptKw("FROM")) s.From = Sources();
            if (AcceptKw("WHERE")) s.Where = Expr();
            if (Kw("GROUP") && Kw("BY", 1)) { i += 2; do s.GroupBy.Add(Expr()); while (AcceptOp(",")); }
            if (AcceptKw("HAVING")) s.Having = Expr();
            return s;
        }

        SelItem SelectItem()
        {
            if (AcceptOp("*")) return new SelItem { E = new Star() };
            if (P.K == TK.Var && Op("=", 1) && !Op("=", 2)) { var v = t[i].S; i += 2; return new SelItem { AssignVar = v, E = Expr() }; }
            if ((P.K == TK.QIdent || (P.K == TK.Ident && !Reserved.Contains(P.S)) || P.K == TK.Str) && Op("=", 1))
            { var a = t[i].S; i += 2; return new SelItem { Alias = a, E = Expr() }; }
            // qualified star: a.* or db.dbo.t.*
            int k = 0;
            while ((Pk(k).K is TK.Ident or TK.QIdent) && Op(".", k + 1)) { k += 2; if (Op("*", k)) { var q = new List<string>(); for (int j = 0; j < k; j += 2) q.Add(Pk(j).S); i += k + 1; return new SelItem { E = new Star { Qual = q } }; } }
            var it = new SelItem { E = Expr() };
            if (AcceptKw("AS")) it.Alias = P.K == TK.Str ? t[i++].S : Name();
            else if (IsName() || P.K == TK.Str) it.Alias = t[i++].S;
            return it;
        }

        List<OrderItem> OrderList()
        {
            var l = new List<OrderItem>();
            do { var o = new OrderItem { E = Expr() }; if (AcceptKw("DESC")) o.Desc = true; else AcceptKw("ASC"); l.Add(o); } while (AcceptOp(","));
            return l;
        }

        List<Source> Sources()
        {
            var l = new List<Source> { Joined() };
            while (AcceptOp(",")) l.Add(Joined());
            return l;
        }

        Source Joined()
        {
            var s = PrimarySource();
            while (true)
            {
                string kind;
                if (AcceptKw("JOIN")) kind = "JOIN";
                else if (Kw("INNER") && Kw("JOIN", 1)) { i += 2; kind = "JOIN"; }
                else if ((Kw("LEFT") || Kw("RIGHT") || Kw("FULL")) && (Kw("JOIN", 1) || Kw("OUTER", 1)))
                { kind = t[i++].S.ToUpperInvariant() + " JOIN"; AcceptKw("OUTER"); ExpectKw("JOIN"); }
                else if (Kw("CROSS") && Kw("JOIN", 1)) { i += 2; kind = "CROSS JOIN"; }
                else if ((Kw("CROSS") || Kw("OUTER")) && Kw("APPLY", 1)) throw new TSqlException(102, "APPLY is not supported by this server.");
                else return s;
                var j = new JoinSrc { L = s, Kind = kind, R = PrimarySource() };
                if (kind != "CROSS JOIN") { ExpectKw("ON"); j.On = Expr(); }
                s = j;
            }
        }

        Source PrimarySource()
        {
            if (AcceptOp("("))
            {
                if (Kw("SELECT") || Op("("))
                {
                    var q = QueryExpr(); ExpectOp(")"); AcceptKw("AS");
                    return new DerivedSrc { Q = q, Alias = Name() };
                }
                var inner = Joined(); ExpectOp(")"); return inner;
            }
            var ts = new TableSrc { Name = P.K == TK.Var ? new List<string> { t[i++].S } : MultiName() };
            if (AcceptKw("AS")) ts.Alias = Name(); else if (IsName()) ts.Alias = t[i++].S;
            if (Kw("WITH") && Op("(", 1)) { i++; SkipParens(); }
            else if (Op("(") && Pk(1).K == TK.Ident && Pk(1).S.Equals("NOLOCK", StringComparison.OrdinalIgnoreCase)) SkipParens();
            return ts;
        }

        // ---- expressions
        public Expr Expr()
        {
            var l = AndE();
            while (AcceptKw("OR")) l = new Bin("OR", l, AndE());
            return l;
        }
        Expr AndE()
        {
            var l = NotE();
            while (AcceptKw("AND")) l = new Bin("AND", l, NotE());
            return l;
        }
        Expr NotE() => AcceptKw("NOT") ? new Unary("NOT", NotE()) : Pred();

        Expr Pred()
        {
            if (AcceptKw("EXISTS")) { ExpectOp("("); var q = QueryExpr(); ExpectOp(")"); return new Exists { Q = q }; }
            var l = Add();
            if (P.K == TK.Op && P.S is "=" or "<>" or "!=" or "<" or ">" or "<=" or ">=" or "!<" or "!>")
            {
                var op = t[i++].S;
                if (Kw("ALL") || Kw("ANY") || Kw("SOME")) throw new TSqlException(102, "ALL/ANY/SOME are not supported by this server.");
                return new Bin(op, l, Add());
            }
            bool not = false; int save = i;
            if (AcceptKw("NOT")) not = true;
            if (AcceptKw("BETWEEN")) { var b = new Between { E = l, Not = not, Lo = Add() }; ExpectKw("AND"); b.Hi = Add(); return b; }
            if (AcceptKw("IN"))
            {
                var n = new InList { E = l, Not = not }; ExpectOp("(");
                if (Kw("SELECT")) n.Sub = QueryExpr(); else { n.Items = new List<Expr>(); do n.Items.Add(Expr()); while (AcceptOp(",")); }
                ExpectOp(")"); return n;
            }
            if (AcceptKw("LIKE")) { var k = new Like { E = l, Not = not, Pat = Add() }; if (AcceptKw("ESCAPE")) k.Esc = Add(); return k; }
            i = save;
            if (AcceptKw("IS")) { var n = new IsNullE { E = l, Not = AcceptKw("NOT") }; ExpectKw("NULL"); return n; }
            return l;
        }

        Expr Add()
        {
            var l = Mul();
            while (P.K == TK.Op && P.S is "+" or "-" or "&" or "|" or "^") { var op = t[i++].S; l = new Bin(op, l, Mul()); }
            return l;
        }
        Expr Mul()
        {
            var l = Unary();
            while (P.K == TK.Op && P.S is "*" or "/" or "%") { var op = t[i++].S; l = new Bin(op, l, Unary()); }
            return l;
        }
        Expr Unary()
        {
            if (AcceptOp("-"))
            {
                var e = Unary();
                return e switch { Lit { V: long v } l => new Lit(-v, l.T), Lit { V: double d } l => new Lit(-d, l.T), _ => new Unary("-", e) };
            }
            if (AcceptOp("+")) return Unary();
            if (AcceptOp("~")) return new Unary("~", Unary());
            var p = Primary();
            while (AcceptKw("COLLATE")) p = new CollateE { E = p, Name = Name() };
            return p;
        }

        Expr Primary()
        {
            var x = P;
            switch (x.K)
            {
                case TK.Num:
                    i++;
                    if (x.S.IndexOfAny(new[] { 'e', 'E' }) >= 0) return new Lit(double.Parse(x.S, CultureInfo.InvariantCulture), TT.Float);
                    if (x.S.Contains('.'))
                    {
                        var parts = x.S.Split('.'); int sc = parts[1].Length, pr = Math.Max(1, parts[0].TrimStart('0').Length + sc);
                        // The value is held as a double, so digits beyond a double's precision are
                        // lost, whereas SQL Server keeps decimal constants exact.
                        return new Lit(double.Parse(x.S, CultureInfo.InvariantCulture), new TT(SqlKind.Decimal, 0, (byte)Math.Min(38, pr), (byte)Math.Min(38, sc)));
                    }
                    // A whole number above int's range becomes a bigint literal here, whereas SQL
                    // Server types such a constant as decimal; for example, 2147483648 is
                    // numeric(10,0) there.
                    if (long.TryParse(x.S, NumberStyles.None, CultureInfo.InvariantCulture, out var lv)) return new Lit(lv, lv <= int.MaxValue ? TT.Int : TT.BigInt);
                    return new Lit(double.Parse(x.S, CultureInfo.InvariantCulture), new TT(SqlKind.Decimal, 0, (byte)Math.Min(38, x.S.Length), 0));
                case TK.Str:
                    i++; return new Lit(x.S, new TT(x.N ? SqlKind.NVarChar : SqlKind.VarChar, Math.Max(1, x.S.Length)));
                case TK.Var:
                    i++; return new VarRef(x.S);
                case TK.Op when x.S == "(":
                    {
                        i++;
                        if (Kw("SELECT") || (Op("(") && Kw("SELECT", 1) && LooksLikeQuery()))
                        { var q = QueryExpr(); ExpectOp(")"); return new SubQ { Q = q }; }
                        var e = Expr(); ExpectOp(")"); return e;
                    }
                case TK.Ident or TK.QIdent:
                    break;
                default: throw Err();
            }
            if (x.K == TK.Ident)
            {
                switch (x.S.ToUpperInvariant())
                {
                    case "NULL": i++; return new Lit(null, null);
                    case "CASE": return Case();
                    case "CAST": case "TRY_CAST":
                        if (!Op("(", 1)) break;
                        { i += 2; var c = new CastE { E = Expr() }; ExpectKw("AS"); c.T = TypeName().WithDefaultLen(30); ExpectOp(")"); return c; }
                    case "CONVERT": case "TRY_CONVERT":
                        if (!Op("(", 1)) break;
                        { i += 2; var c = new CastE { T = TypeName().WithDefaultLen(30) }; ExpectOp(","); c.E = Expr(); if (AcceptOp(",")) c.Style = Expr(); ExpectOp(")"); return c; }
                    case "CURRENT_TIMESTAMP": i++; return new Func { Name = "GETDATE" };
                }
                if (Reserved.Contains(x.S) && !(Op("(", 1) && x.S.ToUpperInvariant() is "LEFT" or "RIGHT")) throw Err();
            }
            var name = MultiName();
            if (Op("("))
            {
                i++;
                var f = new Func { Name = name[^1], Qualified = name.Count > 1 };
                if (AcceptOp("*")) f.StarArg = true;
                else if (!Op(")"))
                {
                    if (AcceptKw("DISTINCT")) f.Distinct = true; else AcceptKw("ALL");
                    do f.Args.Add(Expr()); while (AcceptOp(","));
                }
                ExpectOp(")");
                if (AcceptKw("OVER"))
                {
                    f.Over = new Over(); ExpectOp("(");
                    if (Kw("PARTITION") && Kw("BY", 1)) { i += 2; do f.Over.Partition.Add(Expr()); while (AcceptOp(",")); }
                    if (Kw("ORDER") && Kw("BY", 1)) { i += 2; f.Over.Order = OrderList(); }
                    // OVER takes only PARTITION BY and ORDER BY, so a ROWS or RANGE frame hits
                    // this ExpectOp and fails, whereas SQL Server accepts window frames.
                    ExpectOp(")");
                }
                return f;
            }
            return new ColRef(name);
        }

        bool LooksLikeQuery()
        {   // "((select ...))": a parenthesised query only when its parentheses close the whole expression
            int depth = 0, j = i;
            for (; j < t.Count - 1; j++)
            {
                if (t[j].K == TK.Op && t[j].S == "(") depth++;
                else if (t[j].K == TK.Op && t[j].S == ")" && --depth == 0) break;
            }
            var nx = t[Math.Min(j + 1, t.Count - 1)];
            return (nx.K == TK.Op && nx.S == ")") || (nx.K == TK.Ident && nx.S.ToUpperInvariant() is "UNION" or "ORDER" or "EXCEPT" or "INTERSECT");
        }

        Expr Case()
        {
            i++; var c = new CaseE();
            if (!Kw("WHEN")) c.Operand = Expr();
            while (AcceptKw("WHEN")) { var w = Expr(); ExpectKw("THEN"); c.Whens.Add((w, Expr())); }
            if (AcceptKw("ELSE")) c.Else = Expr();
            ExpectKw("END");
            return c;
        }
    }
}
