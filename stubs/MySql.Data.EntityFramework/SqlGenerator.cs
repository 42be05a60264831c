// STAND-IN (see MySqlProviderServices.cs): writes MySQL SQL for EF's command trees. A relational
// node is merged into the SELECT of its input where it can be (Filter, Sort, Limit and Project
// over a scan), else its input becomes a derived table. Merging keeps a Sort's ORDER BY in the
// outer SELECT, since MariaDB ignores ORDER BY in a derived table without LIMIT. Constants and
// modification values become command parameters.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Linq;
using MySql.Data.MySqlClient;

namespace MySql.Data.EntityFramework
{
    internal sealed class SqlGenerator
    {
        private sealed class Select
        {
            public string From, Where, OrderBy, Limit, Columns, Alias;

            public override string ToString()
            {
                return "SELECT " + (Columns ?? "*") + " FROM " + From
                    + (Where == null ? "" : " WHERE " + Where)
                    + (OrderBy == null ? "" : " ORDER BY " + OrderBy)
                    + (Limit == null ? "" : " LIMIT " + Limit);
            }
        }

        private readonly MySqlCommand command;
        private readonly Dictionary<string, string> aliases = new Dictionary<string, string>();
        private int aliasCount, valueCount;

        public SqlGenerator(MySqlCommand command)
        {
            this.command = command;
        }

        public void Generate(DbCommandTree tree)
        {
            foreach (var parameter in tree.Parameters)
                command.Parameters.Add(new MySqlParameter { ParameterName = parameter.Key, DbType = DbTypeOf(parameter.Value) });

            if (tree is DbQueryCommandTree)
                command.CommandText = Relation(((DbQueryCommandTree)tree).Query).ToString();
            else if (tree is DbInsertCommandTree)
                command.CommandText = Insert((DbInsertCommandTree)tree);
            else if (tree is DbUpdateCommandTree)
                command.CommandText = Update((DbUpdateCommandTree)tree);
            else
                throw new NotSupportedException(tree.GetType().Name);
        }

        private string Insert(DbInsertCommandTree tree)
        {
            var set = ((DbScanExpression)tree.Target.Expression).Target;
            string table = Table(set);
            aliases[tree.Target.VariableName] = table;
            var clauses = tree.SetClauses.Cast<DbSetClause>().ToList();
            string sql = "INSERT INTO " + table + " (" + string.Join(", ", clauses.Select(c => Quote(((DbPropertyExpression)c.Property).Property.Name)))
                + ") VALUES (" + string.Join(", ", clauses.Select(c => Sql(c.Value))) + ")";
            if (tree.Returning == null)
                return sql;

            // The store-generated key is the one the insert did not set: it is LAST_INSERT_ID().
            var keys = set.ElementType.KeyMembers.Select(k =>
            {
                var clause = clauses.FirstOrDefault(c => ((DbPropertyExpression)c.Property).Property.Name == k.Name);
                return table + "." + Quote(k.Name) + " = " + (clause == null ? "LAST_INSERT_ID()" : Sql(clause.Value));
            });
            return sql + "; SELECT " + Columns(tree.Returning) + " FROM " + table + " WHERE ROW_COUNT() > 0 AND " + string.Join(" AND ", keys);
        }

        private string Update(DbUpdateCommandTree tree)
        {
            if (tree.Returning != null)
                throw new NotSupportedException("UPDATE with store-generated values");
            string table = Table(((DbScanExpression)tree.Target.Expression).Target);
            aliases[tree.Target.VariableName] = table;
            return "UPDATE " + table + " SET " + string.Join(", ", tree.SetClauses.Cast<DbSetClause>().Select(c => Sql(c.Property) + " = " + Sql(c.Value)))
                + " WHERE " + Sql(tree.Predicate);
        }

        private Select Relation(DbExpression e)
        {
            Select select;
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Scan:
                    string alias = NewAlias();
                    return new Select { From = Table(((DbScanExpression)e).Target) + " AS " + alias, Alias = alias };
                case DbExpressionKind.Filter:
                    var filter = (DbFilterExpression)e;
                    select = Input(filter.Input, s => s.Limit != null || s.Columns != null);
                    string predicate = Sql(filter.Predicate);
                    select.Where = select.Where == null ? predicate : "(" + select.Where + ") AND (" + predicate + ")";
                    return select;
                case DbExpressionKind.Sort:
                    var sort = (DbSortExpression)e;
                    select = Input(sort.Input, s => s.Limit != null || s.Columns != null);
                    select.OrderBy = string.Join(", ", sort.SortOrder.Select(k => Sql(k.Expression) + (k.Ascending ? "" : " DESC")));
                    return select;
                case DbExpressionKind.Limit:
                    var limit = (DbLimitExpression)e;
                    select = Relation(limit.Argument);
                    if (select.Limit != null)
                        select = Wrap(select);
                    select.Limit = Sql(limit.Limit);
                    return select;
                case DbExpressionKind.Project:
                    var project = (DbProjectExpression)e;
                    select = Input(project.Input, s => s.Columns != null);
                    select.Columns = Columns(project.Projection);
                    return select;
                default:
                    // Joins, grouping, Skip, Distinct and set operations reach this throw; the
                    // MySQL provider translates them, so queries that need a join or paging fail
                    // with this stub.
                    throw new NotSupportedException("Query expression " + e.ExpressionKind);
            }
        }

        private Select Input(DbExpressionBinding binding, Func<Select, bool> mustWrap)
        {
            var select = Relation(binding.Expression);
            if (mustWrap(select))
                select = Wrap(select);
            aliases[binding.VariableName] = select.Alias;
            return select;
        }

        private Select Wrap(Select inner)
        {
            string alias = NewAlias();
            return new Select { From = "(" + inner + ") AS " + alias, Alias = alias };
        }

        private string Columns(DbExpression projection)
        {
            var row = projection as DbNewInstanceExpression;
            if (row == null || !(row.ResultType.EdmType is RowType))
                throw new NotSupportedException("Projection " + projection.ExpressionKind);
            var properties = ((RowType)row.ResultType.EdmType).Properties;
            return string.Join(", ", row.Arguments.Select((a, i) => Sql(a) + " AS " + Quote(properties[i].Name)));
        }

        private string Sql(DbExpression e)
        {
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Property:
                    var property = (DbPropertyExpression)e;
                    var variable = property.Instance as DbVariableReferenceExpression;
                    if (variable == null)
                        throw new NotSupportedException("Property of " + property.Instance.ExpressionKind);
                    return aliases[variable.VariableName] + "." + Quote(property.Property.Name);
                case DbExpressionKind.Constant:
                    string name = "v" + valueCount++;
                    command.Parameters.Add(new MySqlParameter { ParameterName = name, DbType = DbTypeOf(e.ResultType), Value = ((DbConstantExpression)e).Value });
                    return "@" + name;
                case DbExpressionKind.ParameterReference:
                    return "@" + ((DbParameterReferenceExpression)e).ParameterName;
                case DbExpressionKind.Null:
                    return "NULL";
                case DbExpressionKind.Equals: return Binary(e, " = ");
                case DbExpressionKind.NotEquals: return Binary(e, " <> ");
                case DbExpressionKind.LessThan: return Binary(e, " < ");
                case DbExpressionKind.LessThanOrEquals: return Binary(e, " <= ");
                case DbExpressionKind.GreaterThan: return Binary(e, " > ");
                case DbExpressionKind.GreaterThanOrEquals: return Binary(e, " >= ");
                case DbExpressionKind.And: return Binary(e, " AND ");
                case DbExpressionKind.Or: return Binary(e, " OR ");
                case DbExpressionKind.Not:
                    return "(NOT " + Sql(((DbNotExpression)e).Argument) + ")";
                case DbExpressionKind.IsNull:
                    return "(" + Sql(((DbIsNullExpression)e).Argument) + " IS NULL)";
                case DbExpressionKind.Case:
                    var @case = (DbCaseExpression)e;
                    return "(CASE" + string.Concat(@case.When.Select((w, i) => " WHEN " + Sql(w) + " THEN " + Sql(@case.Then[i])))
                        + " ELSE " + Sql(@case.Else) + " END)";
                case DbExpressionKind.Cast:
                    return "CAST(" + Sql(((DbCastExpression)e).Argument) + " AS " + CastType(e.ResultType) + ")";
                default:
                    // Function calls, LIKE, arithmetic and every other expression kind not listed
                    // above throw here, where the MySQL provider writes them as SQL.
                    throw new NotSupportedException("Expression " + e.ExpressionKind);
            }
        }

        private string Binary(DbExpression e, string op)
        {
            var binary = (DbBinaryExpression)e;
            return "(" + Sql(binary.Left) + op + Sql(binary.Right) + ")";
        }

        private static string CastType(TypeUsage type)
        {
            switch (((PrimitiveType)type.EdmType).PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.String: return "CHAR";
                case PrimitiveTypeKind.Int32:
                case PrimitiveTypeKind.Int64:
                case PrimitiveTypeKind.Boolean: return "SIGNED";
                case PrimitiveTypeKind.Decimal: return "DECIMAL(18,4)";
                case PrimitiveTypeKind.Double: return "DOUBLE";
                case PrimitiveTypeKind.DateTime: return "DATETIME";
                case PrimitiveTypeKind.Time: return "TIME";
                default: throw new NotSupportedException("Cast to " + type.EdmType.Name);
            }
        }

        private static DbType DbTypeOf(TypeUsage type)
        {
            switch (((PrimitiveType)type.EdmType).PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Boolean: return DbType.Boolean;
                case PrimitiveTypeKind.Int32: return DbType.Int32;
                case PrimitiveTypeKind.Int64: return DbType.Int64;
                case PrimitiveTypeKind.Decimal: return DbType.Decimal;
                case PrimitiveTypeKind.Double: return DbType.Double;
                case PrimitiveTypeKind.DateTime: return DbType.DateTime;
                case PrimitiveTypeKind.Time: return DbType.Time;
                case PrimitiveTypeKind.Guid: return DbType.Guid;
                default: return DbType.String;
            }
        }

        private string NewAlias()
        {
            return "t" + aliasCount++;
        }

        private static string Table(EntitySetBase set)
        {
            return Quote(((EntitySet)set).Table ?? set.Name);
        }

        private static string Quote(string name)
        {
            return "`" + name.Replace("`", "``") + "`";
        }
    }
}
