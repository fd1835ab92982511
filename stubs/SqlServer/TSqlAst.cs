// SQL Server stand-in, T-SQL engine: syntax tree of statements, queries and expressions.
using System.Collections.Generic;

namespace SqlServerStandIn
{
    abstract class Expr { }
    sealed class Lit : Expr { public object? V; public TT? T; public Lit(object? v, TT? t) { V = v; T = t; } }
    sealed class VarRef : Expr { public string Name; public VarRef(string n) { Name = n; } }
    sealed class ColRef : Expr { public List<string> Parts; public ColRef(List<string> p) { Parts = p; } }
    sealed class Star : Expr { public List<string>? Qual; }
    sealed class Func : Expr { public string Name = ""; public bool Qualified, Distinct, StarArg; public List<Expr> Args = new(); public Over? Over; }
    sealed class Over { public List<Expr> Partition = new(); public List<OrderItem> Order = new(); }
    sealed class Bin : Expr { public string Op; public Expr L, R; public Bin(string op, Expr l, Expr r) { Op = op; L = l; R = r; } }
    sealed class Unary : Expr { public string Op; public Expr E; public Unary(string op, Expr e) { Op = op; E = e; } }
    sealed class Between : Expr { public Expr E = null!, Lo = null!, Hi = null!; public bool Not; }
    sealed class InList : Expr { public Expr E = null!; public List<Expr>? Items; public Query? Sub; public bool Not; }
    sealed class Like : Expr { public Expr E = null!, Pat = null!; public Expr? Esc; public bool Not; }
    sealed class IsNullE : Expr { public Expr E = null!; public bool Not; }
    sealed class Exists : Expr { public Query Q = null!; }
    sealed class SubQ : Expr { public Query Q = null!; }
    sealed class CaseE : Expr { public Expr? Operand; public List<(Expr When, Expr Then)> Whens = new(); public Expr? Else; }
    sealed class CastE : Expr { public Expr E = null!; public TT T = null!; public Expr? Style; }
    sealed class CollateE : Expr { public Expr E = null!; public string Name = ""; }

    sealed class OrderItem { public Expr E = null!; public bool Desc; }

    abstract class Query { public List<OrderItem>? OrderBy; }
    sealed class Select : Query
    {
        public bool Distinct; public Expr? Top; public List<SelItem> Items = new(); public List<string>? Into;
        public List<Source> From = new(); public Expr? Where; public List<Expr> GroupBy = new(); public Expr? Having;
    }
    sealed class Union : Query { public List<Select> Parts = new(); public List<string> Ops = new(); }
    sealed class SelItem { public Expr E = null!; public string? Alias; public string? AssignVar; }

    abstract class Source { }
    sealed class TableSrc : Source { public List<string> Name = null!; public string? Alias; }
    sealed class DerivedSrc : Source { public Query Q = null!; public string Alias = ""; }
    sealed class JoinSrc : Source { public Source L = null!, R = null!; public string Kind = ""; public Expr? On; }

    abstract class Stmt { }
    sealed class SelectStmt : Stmt { public Query Q = null!; }
    sealed class InsertStmt : Stmt
    {
        public List<string> Table = null!; public List<string>? Cols; public List<List<Expr>>? Values; public Query? Sel;
        public ExecStmt? Exec; public bool DefaultValues;
    }
    sealed class UpdateStmt : Stmt { public List<string> Table = null!; public List<(List<string> Col, string Op, Expr E)> Sets = new(); public List<Source>? From; public Expr? Where; public Expr? Top; }
    sealed class DeleteStmt : Stmt { public List<string> Table = null!; public List<Source>? From; public Expr? Where; public Expr? Top; }
    sealed class VarDecl { public string Name = ""; public TT? T; public Expr? Init; public List<ColDef>? TableCols; public List<List<string>> Keys = new(); }
    sealed class DeclareStmt : Stmt { public List<VarDecl> Vars = new(); }
    sealed class SetVarStmt : Stmt { public string Name = ""; public string Op = "="; public Expr E = null!; }
    sealed class SetOptStmt : Stmt { public List<string> Words = new(); }
    sealed class IfStmt : Stmt { public Expr Cond = null!; public Stmt Then = null!; public Stmt? Else; }
    sealed class WhileStmt : Stmt { public Expr Cond = null!; public Stmt Body = null!; }
    sealed class BlockStmt : Stmt { public List<Stmt> Body = new(); }
    sealed class TryStmt : Stmt { public List<Stmt> Try = new(), Catch = new(); }
    sealed class ReturnStmt : Stmt { public Expr? E; }
    sealed class FlowStmt : Stmt { public string Kind = ""; }    // BREAK, CONTINUE
    sealed class ExecArg { public string? Name; public Expr? E; public bool Output, Default; }
    sealed class ExecStmt : Stmt { public string? RetVar; public List<string>? Proc; public Expr? Dynamic; public List<ExecArg> Args = new(); }
    sealed class PrintStmt : Stmt { public Expr E = null!; }
    sealed class RaiseStmt : Stmt { public Expr Msg = null!; public Expr? Severity; public int Number = 50000; }
    sealed class TranStmt : Stmt { public string Kind = ""; }   // BEGIN, COMMIT, ROLLBACK, SAVE
    sealed class NoopStmt : Stmt { }
    sealed class ColDef
    {
        /// <summary>
        /// Seed defaults to 1 as in SQL Server. No increment is kept, so an IDENTITY step other
        /// than 1 cannot be held here.
        /// </summary>
        public string Name = ""; public TT T = null!; public bool Identity, NotNull, PrimaryKey, Unique; public long Seed = 1; public Expr? Default;
    }
    sealed class CreateTableStmt : Stmt { public List<string> Name = null!; public List<ColDef> Cols = new(); public List<string> PKey = new(); public List<List<string>> Uniques = new(); public string Text = ""; }
    sealed class ParamDef { public string Name = ""; public TT T = null!; public Expr? Default; public bool Output; }
    sealed class CreateRoutineStmt : Stmt
    {
        public bool IsFunction, Alter; public List<string> Name = null!; public List<ParamDef> Params = new(); public TT? Returns;
        public List<Stmt> Body = new(); public string Text = "";
    }
    sealed class DropStmt : Stmt { public string Kind = ""; public bool IfExists; public List<List<string>> Names = new(); }
    sealed class TruncateStmt : Stmt { public List<string> Table = null!; }
}
