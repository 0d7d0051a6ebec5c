<html>
<head>
<title>fenvozo administration - Alias</title>
<link rel="stylesheet" href="/docs/admin.css">
</head>
<body>
<h1>Alias</h1>
<form method="post" action="/admin">
<input type="hidden" name="form" value="alias_entry">
<div class="error">%error_message%</div>
<input type="hidden" name="key" value="%key%">
<table class="fields">
<tr><td>Alias</td><td><input type="text" name="alias" value="%alias%" size="40"></td></tr>
<tr><td>Type</td><td><label><input type="radio" name="type" value="file:" %type_file%> file</label> <label><input type="radio" name="type" value="servlet:" %type_servlet%> servlet</label> <label><input type="radio" name="type" value="context:" %type_context%> context</label> <label><input type="radio" name="type" value="filter:" %type_filter%> filter</label> <label><input type="radio" name="type" value="mime:" %type_mime%> mime</label></td></tr>
<tr><td>Resource</td><td><input type="text" name="resource" value="%resource%" size="40"></td></tr>
</table>
<p>
<input type="submit" name="action" value="OK">
<input type="submit" name="action" value="Cancel">
<input type="submit" name="action" value="Help">
</p>
</form>
</body>
</html>
