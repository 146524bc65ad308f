-- Stand-in for the Oracle server: what Oracle has built in and PostgreSQL lacks, as the given SQL uses it.
create or replace view dual as select 'X'::varchar(1) as dummy;

create or replace function nvl(anycompatible, anycompatible) returns anycompatible
language sql immutable as $$ select coalesce($1, $2) $$;

-- decode(expr, search1, result1, ... [, default]): a null search matches a null expr, as in Oracle.
create or replace function decode(variadic a anycompatiblearray) returns anycompatible
language plpgsql immutable as $$
declare
  i int := 2;
begin
  while i < array_length(a, 1) loop
    if a[1] is not distinct from a[i] then
      return a[i + 1];
    end if;
    i := i + 2;
  end loop;
  if i = array_length(a, 1) then
    return a[i];
  end if;
  return null;
end $$;

-- One-argument to_char. Oracle's || skips a null operand, so a null comes back as '' for the
-- concatenations that the given SQL builds from it.
create or replace function to_char(anyelement) returns text
language sql immutable as $$ select coalesce($1::text, '') $$;
