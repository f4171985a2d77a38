create table tbl_doviz(ID);
create table tbl_doviz_kurlari(ID, DovizID, Tarih);
create table tbl_hasta_dosya(ID, DovizId);
insert into tbl_doviz values ('d0000000-0000-0000-0000-000000000001');
insert into tbl_doviz_kurlari values
    ('a0000000-0000-0000-0000-000000000001', 'd0000000-0000-0000-0000-000000000001', '2026-12-01'),
    ('a0000000-0000-0000-0000-000000000002', 'd0000000-0000-0000-0000-000000000001', '2026-12-10');
insert into tbl_hasta_dosya values
    ('c0000000-0000-0000-0000-000000000001', 'd0000000-0000-0000-0000-000000000001'),
    ('c0000000-0000-0000-0000-000000000002', null);
